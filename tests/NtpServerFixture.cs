using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

// The cache and config files are shared by the tests of several classes, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts chronyd on 127.0.0.1:123 when nothing answers there, and stops it when the tests end.
/// </summary>
public sealed class NtpServerFixture : IDisposable
{
    public const string Host = "127.0.0.1";
    private readonly Process? chronyd;

    public NtpServerFixture()
    {
        if (Answers())
            return;
        var folder = Directory.CreateTempSubdirectory("chrony").FullName;
        var conf = Path.Combine(folder, "chrony.conf");
        File.WriteAllText(conf, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "chrony.conf"))
            + $"driftfile {folder}/drift\npidfile {folder}/chronyd.pid\n");
        chronyd = Process.Start(new ProcessStartInfo("chronyd", $"-x -d -f {conf}") { RedirectStandardError = true });
        for (var i = 0; i < 50 && !Answers(); i++)
            Thread.Sleep(100);
    }

    private static bool Answers()
    {
        using var udp = new UdpClient(Host, 123);
        udp.Client.ReceiveTimeout = 300;
        udp.Send([0x23, .. new byte[47]]);
        try
        {
            IPEndPoint? from = null;
            return udp.Receive(ref from).Length >= 48;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    public void Dispose()
    {
        chronyd?.Kill();
        chronyd?.WaitForExit();
    }
}

[CollectionDefinition("ntp")]
public sealed class NtpCollection : ICollectionFixture<NtpServerFixture>
{
}
