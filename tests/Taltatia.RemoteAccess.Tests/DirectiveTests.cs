using Taltatia.RemoteAccess.App.Utils;
using Xunit;

namespace Taltatia.RemoteAccess.Tests;

/// <summary>
/// The command-line directives the start reads (vmLogin.LoadDataAsync joins the arguments and asks
/// for #I; and #U=...;) and that carry a remote link (RemoteLinkService wraps the URL as #URL_PATH).
/// </summary>
public class DirectiveTests
{
    [Fact]
    public void LoginDirectivesAreReadFromTheJoinedCommandLine()
    {
        string commandLine = string.Join(null, new[] { "app.exe", "#U=KSWABC;", "#I;" });

        Assert.True(commandLine.HasDirective("I", StringComparison.Ordinal));
        Assert.Equal("KSWABC", commandLine.GetDirective("U", StringComparison.Ordinal));
        // A directive with a value is not a flag, and an absent one reads as empty.
        Assert.False(commandLine.HasDirective("U", StringComparison.Ordinal));
        Assert.Equal("", commandLine.GetDirective("P", StringComparison.Ordinal));
    }

    [Fact]
    public void ValueWithSemicolonsRoundTripsThroughTheBlockForm()
    {
        string url = "kra://aid@42;fid@7/";
        string directive = url.ToDirective("URL_PATH");

        Assert.Equal("#URL_PATH_BEGIN;kra://aid@42;fid@7/#URL_PATH_END;", directive);
        Assert.Equal(url, (" " + directive).GetDirective("URL_PATH"));
        Assert.Equal(url, (" " + directive).GetDirective("url_path", StringComparison.OrdinalIgnoreCase));
        Assert.Equal("#URL_PATH=kra://fid@7/;", "kra://fid@7/".ToDirective("URL_PATH"));
        // A message cut off inside its end tag holds no value.
        Assert.Equal("", (" " + directive)[..^8].GetDirective("URL_PATH"));
    }
}
