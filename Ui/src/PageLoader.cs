using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

/// <summary>
/// Watches the network. A check probes the hosts in order until one answers and counts the failed
/// checks in a row. After a failed check it counts down to a retry of its own, raises Completed with
/// the retry's result, and goes on while the checks fail.
/// </summary>
public sealed class PageLoader
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(5) };
    private readonly object sync = new();
    private int consecutiveFailures;
    private DateTime firstFailureTime;
    private LoadResult? lastResult;

    /// <summary>
    /// The addresses probed, in order: the DNS check looks up each one's host name and the HTTP
    /// check requests it.
    /// </summary>
    public string[] Hosts { get; set; } = { "https://www.baidu.com/", "https://www.bing.com/", "https://www.microsoft.com/" };

    /// <summary>
    /// True while the retry countdown runs, so a periodic check can leave the probing to it.
    /// </summary>
    public bool IsPaused { get; private set; }

    public event EventHandler<LoadResult>? Completed;

    public event EventHandler<int>? NextRetrySecondsChanged;

    public async Task<LoadResult> CheckNetworkAsync(bool checkDns, bool checkHttp)
    {
        var result = await ProbeAsync(checkDns, checkHttp);
        if (!result.IsAvailable() && !IsPaused)
            _ = RetryWhileFailingAsync(checkDns, checkHttp);
        return result;
    }

    public string GetStatusSummary() => lastResult?.GetStatusSummary() ?? "No check has run yet.";

    private async Task<LoadResult> ProbeAsync(bool checkDns, bool checkHttp)
    {
        string message = "No host to probe.";
        foreach (var host in Hosts)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                var uri = new Uri(host);
                if (checkDns)
                    await Dns.GetHostAddressesAsync(uri.Host);
                if (checkHttp)
                    (await Http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead)).Dispose();
                return Record(true, $"{uri.Host} answered.", (int)stopwatch.ElapsedMilliseconds, uri.Host);
            }
            catch (Exception ex)
            {
                message = $"{host}: {ex.Message}";
            }
        }
        return Record(false, message, 0, null);
    }

    private LoadResult Record(bool available, string message, int responseTime, string? host)
    {
        lock (sync)
        {
            // A success ends the run of failures; the first failure of a run keeps its time.
            if (available)
            {
                consecutiveFailures = 0;
                firstFailureTime = default;
            }
            else if (++consecutiveFailures == 1)
            {
                firstFailureTime = DateTime.Now;
            }
            return lastResult = new LoadResult(available, message, responseTime, host, consecutiveFailures, firstFailureTime);
        }
    }

    private async Task RetryWhileFailingAsync(bool checkDns, bool checkHttp)
    {
        IsPaused = true;
        try
        {
            LoadResult result;
            do
            {
                // Waits grow 5 s, 10 s, 20 s ... with the failures, up to 10 minutes.
                for (var seconds = (int)Math.Min(5 * Math.Pow(2, consecutiveFailures - 1), 600); seconds > 0; seconds--)
                {
                    NextRetrySecondsChanged?.Invoke(this, seconds);
                    await Task.Delay(1000);
                }
                NextRetrySecondsChanged?.Invoke(this, 0);
                result = await ProbeAsync(checkDns, checkHttp);
                Completed?.Invoke(this, result);
            }
            while (!result.IsAvailable());
        }
        finally
        {
            IsPaused = false;
        }
    }

    public sealed record LoadResult(bool Available, string StatusMessage, int ResponseTime, string? ConnectedHost, int ConsecutiveFailures, DateTime FirstFailureTime)
    {
        public bool IsAvailable() => Available;

        public string GetStatusMessage() => StatusMessage;

        public int GetResponseTime() => ResponseTime;

        public string? GetConnectedHost() => ConnectedHost;

        public int GetConsecutiveFailures() => ConsecutiveFailures;

        public DateTime GetFirstFailureTime() => FirstFailureTime;

        public string GetStatusSummary() => Available
            ? $"Network available: {ConnectedHost} answered in {ResponseTime} ms."
            : $"Network unavailable: {StatusMessage} {ConsecutiveFailures} failed checks in a row since {FirstFailureTime:G}.";
    }
}
