// A stand-in for the supervision server, for running the App and its tests on this machine.
using System.Net;

namespace SuperVisionServer;

public static class Program
{
    // SuperVisionServer PORT DATA_FILE: serves on 127.0.0.1 until Ctrl+C or the end of stdin.
    public static int Main(string[] args)
    {
        if (args.Length < 2 || !int.TryParse(args[0], out int port) || port < 0 || port > 65535)
        {
            Console.Error.WriteLine("usage: SuperVisionServer PORT DATA_FILE.json   (PORT 0 = any free port)");
            return 2;
        }
        StandInServer server;
        try
        {
            server = new StandInServer(args[1]) { Log = line => Console.WriteLine($"{DateTime.Now:HH:mm:ss} {line}") };
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or Newtonsoft.Json.JsonException)
        {
            Console.Error.WriteLine($"cannot read the data file {args[1]}: {ex.Message}");
            return 1;
        }
        server.Start(IPAddress.Loopback, port);
        Console.WriteLine($"listening on 127.0.0.1:{server.Port}");

        using var done = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; done.Set(); };
        new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
        done.Wait();
        server.Stop();
        Console.WriteLine("stopped");
        return 0;
    }
}
