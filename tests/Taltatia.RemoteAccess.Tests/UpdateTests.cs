using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Extensions.Hosting;
using Taltatia.RemoteAccess.App;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.Utils;
using Xunit;

namespace Taltatia.RemoteAccess.Tests;

/// <summary>
/// The version folders and the update, with the update source served on this machine.
/// </summary>
public class UpdateTests
{
    private static byte[] Zip(string name, string content)
    {
        using var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
        {
            writer.Write(content);
        }

        return stream.ToArray();
    }

    private static AppServices UpdateApp(UpdateSource source) => new(new()
    {
        ["VersionsFolderPath"] = "Versions",
        ["UpdateFolderPath"] = Path.Combine("Versions", "0000"),
        ["LoaderPath"] = "true",
        ["UpdateUrl"] = source.Url,
    });

    [Fact]
    public async Task NewestVersionOfTheBranchAndTheNextFolderName()
    {
        using var source = new UpdateSource(new()
        {
            // A name without a version reads as 0.0.
            ["release/versions.xml"] = "<Versions><Version>kra_1.9.5.zip</Version><Version>kra_1.10.0.zip</Version><Version>kra_1.2.0.zip</Version><Version>kra_notes</Version></Versions>"u8.ToArray(),
            ["test/versions.xml"] = "<Versions><Version>kra_3.0.0.zip</Version></Versions>"u8.ToArray(),
        });
        using var app = UpdateApp(source);
        var versions = app.Get<IVersionService>();
        foreach (var folder in new[] { "0000", "0001", "0003" })
        {
            Directory.CreateDirectory(Path.Combine(app.ContentRoot, "Versions", folder));
        }

        Assert.Equal(new Version(1, 10, 0), (await versions.TryGetNewest(DeploymentBranch.Release)).Version);
        Assert.Equal(new Version(3, 0, 0), (await versions.TryGetNewest(DeploymentBranch.Test)).Version);
        Assert.Null(await versions.TryGetNewest(DeploymentBranch.Development));
        Assert.Equal("0004", versions.GetNewVersionFolderName());
    }

    [Fact]
    public async Task UpdateDownloadsAndExtractsIntoTheNewVersionFolder()
    {
        using var source = new UpdateSource(new()
        {
            ["release/versions.xml"] = "<Versions><Version>kra_9.0.0.zip</Version></Versions>"u8.ToArray(),
            ["release/kra_9.0.0.zip"] = Zip("Taltatia.RemoteAccess.App.dll", "new version"),
        });
        using var app = UpdateApp(source);
        Directory.CreateDirectory(Path.Combine(app.ContentRoot, "Versions", "0001"));
        var update = app.Get<IUpdateService>();

        await update.LoadUpdateInfo();
        Assert.True(app.Get<ApplicationInfoStore>().CanBeUpdated);
        Assert.True(await update.TryUpdate());

        Assert.Equal("new version", File.ReadAllText(Path.Combine(app.ContentRoot, "Versions", "0002", "Taltatia.RemoteAccess.App.dll")));
        Assert.True(app.Get<IHostApplicationLifetime>().ApplicationStopping.IsCancellationRequested);
    }

    [Fact]
    public void ShippedConfigWithAnotherVersionReplacesTheUsersFile()
    {
        string root = Directory.CreateTempSubdirectory("kra-config").FullName;
        string shipped = Path.Combine(root, "Versions", "0002", "config.json");
        string user = Path.Combine(root, "config.json");
        Directory.CreateDirectory(Path.GetDirectoryName(shipped)!);
        var builder = Host.CreateEmptyApplicationBuilder(new HostApplicationBuilderSettings { ContentRootPath = root });
        builder.Configuration["CurrentVersionsFolderPath"] = Path.Combine("Versions", "0002");
        var updateConfig = typeof(KraHostExtensions).GetMethod("UpdateConfig", BindingFlags.NonPublic | BindingFlags.Static)!;
        KraOptions.OptionsUpdated = false;
        try
        {
            // First start: the shipped file is copied, nothing counts as updated.
            File.WriteAllText(shipped, """{ "Options": { "Version": 1, "DarkMode": false } }""");
            updateConfig.Invoke(null, new object[] { builder });
            Assert.Equal(File.ReadAllText(shipped), File.ReadAllText(user));
            Assert.False(KraOptions.OptionsUpdated);

            // The same version keeps the user's edits.
            File.WriteAllText(user, """{ "Options": { "Version": 1, "DarkMode": true } }""");
            updateConfig.Invoke(null, new object[] { builder });
            Assert.Contains("true", File.ReadAllText(user));
            Assert.False(KraOptions.OptionsUpdated);

            File.WriteAllText(shipped, """{ "Options": { "Version": 2, "DarkMode": false } }""");
            updateConfig.Invoke(null, new object[] { builder });
            Assert.Equal(File.ReadAllText(shipped), File.ReadAllText(user));
            Assert.True(KraOptions.OptionsUpdated);
        }
        finally
        {
            KraOptions.OptionsUpdated = false;
            Directory.Delete(root, true);
        }
    }
}

/// <summary>
/// Serves the update source's files over HTTP on a free loopback port.
/// </summary>
internal sealed class UpdateSource : IDisposable
{
    private readonly HttpListener listener = new();

    public UpdateSource(Dictionary<string, byte[]> files)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = $"http://127.0.0.1:{port}/";
        listener.Prefixes.Add(Url);
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                if (files.TryGetValue(context.Request.Url!.AbsolutePath.TrimStart('/'), out var body))
                {
                    await context.Response.OutputStream.WriteAsync(body);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }

                context.Response.Close();
            }
        });
    }

    public string Url { get; }

    public void Dispose()
    {
        listener.Close();
    }
}
