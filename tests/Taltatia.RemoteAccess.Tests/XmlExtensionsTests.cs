using System.Xml;
using Taltatia.RemoteAccess.App.Utils;
using Xunit;

namespace Taltatia.RemoteAccess.Tests;

/// <summary>
/// How SVDataService reads the attributes of the server's reply rows.
/// </summary>
public class XmlExtensionsTests
{
    private static XmlElement Row(string xml)
    {
        var document = new XmlDocument();
        document.LoadXml(xml);
        return document.DocumentElement!;
    }

    [Fact]
    public void AttributeIsFoundUnderAnyOfItsSpellings()
    {
        var row = Row("<Row firmID=\"F1\" in_net=\"1\" TYP=\"20\" empty=\"\" text=\"x\" />");

        Assert.Equal("F1", row.AttributeData("FirmID"));
        Assert.Equal(1, row.AttributeIntData("IN_NET"));
        Assert.Equal(20, row.AttributeIntData("typ", 10));
        Assert.Equal("", row.AttributeData("FirmName"));
        Assert.Equal("-", row.AttributeData("FirmName", "-"));
        // An empty value takes the default, text that is no number reads as 0.
        Assert.Equal(-1, row.AttributeIntData("empty", -1));
        Assert.Equal(0, row.AttributeIntData("text", -1));
        Assert.Equal(5, row.AttributeIntData("missing", 5));
    }
}
