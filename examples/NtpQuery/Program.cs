// Queries each NTP server named on the command line (the default servers when none is named),
// printing the client's StatusChanged events and each server's time, offset, delay and stratum.
using NtpSecureSync.Services;

var client = new NtpClient();
client.StatusChanged += (_, e) => Console.WriteLine($"[{e.Timestamp:T}] {e.Server}: {e.Status} {e.Message}");

foreach (var server in args.Length > 0 ? args : client.Options.DefaultServers)
{
    try
    {
        // GetNetworkTimeAsync raises StatusChanged; GetDetailedTimeAsync gives the details.
        await client.GetNetworkTimeAsync(server);
        var info = await client.GetDetailedTimeAsync(server);
        Console.WriteLine($"{server}: time {info.ServerTime:O}, offset {info.TimeOffset.TotalMilliseconds:F1} ms, " +
                          $"delay {info.RoundTripDelay.TotalMilliseconds:F1} ms, stratum {info.Stratum}");
    }
    catch (Exception ex)
    {
        Console.WriteLine($"{server}: {ex.Message}");
    }
}
