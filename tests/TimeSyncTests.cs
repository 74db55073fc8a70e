/*
 * Tests TimeSync: a direct query to the shared NTP test server, a sync that no server answers
 * falling back to the cached estimate, each retry of one sync moving to the next server, and the
 * diagnostics report naming the cache file.
 */
using System.Collections.Concurrent;
using Serilog;
using Serilog.Core;
using Serilog.Events;

[Collection("ntp")]
public sealed class TimeSyncTests
{
    [Fact]
    public void QueryNtpServerGivesTheServersTime()
    {
        var time = TimeSync.QueryNtpServer(NtpServerFixture.Host);
        Assert.InRange((time - DateTimeOffset.UtcNow).TotalSeconds, -5, 5);
    }

    [Fact]
    public async Task WithNoServerAnsweringSyncFallsBackToTheCachedEstimate()
    {
        // The servers that TimeSync names are hidden strings, which do not resolve here.
        var trusted = DateTimeOffset.UtcNow.AddMinutes(-30);
        // Clearing then saving makes the fallback estimate come from this test's trusted time
        // alone.
        NtpSyncCacheTests.ClearCache();
        NtpSyncCache.SaveNtpSync(trusted, 0);

        var time = await TimeSync.SyncWithRetriesAsync(1);
        // The estimate is the trusted time plus the time since saving, within five seconds.
        Assert.InRange((time!.Value - trusted).TotalSeconds, 0, 5);
    }

    [Fact]
    public async Task EachAttemptOfOneSyncAsksTheNextServer()
    {
        var sink = new MessageSink();
        // Captures log messages through a custom sink; the finally restores Logger.None so later
        // tests do not write into this sink.
        Log.Logger = new LoggerConfiguration().WriteTo.Sink(sink).CreateLogger();
        try
        {
            await TimeSync.SyncWithRetriesAsync(4);
        }
        finally
        {
            Log.Logger = Logger.None;
        }
        // The failure of the fourth of TimeSync's servers, which only a fourth attempt asks.
        Assert.Contains(sink.Messages, m => m.Contains(StringResources.GetString(-1988409221)));
    }

    private sealed class MessageSink : ILogEventSink
    {
        /// <summary>
        /// A concurrent queue because Emit may be called from threads other than the test's.
        /// </summary>
        public readonly ConcurrentQueue<string> Messages = new();

        public void Emit(LogEvent logEvent) => Messages.Enqueue(logEvent.RenderMessage());
    }

    [Fact]
    public async Task DiagnosticsReportTheCacheFile()
    {
        NtpSyncCacheTests.ClearCache();
        NtpSyncCache.SaveNtpSync(DateTimeOffset.UtcNow, 0);

        var report = await TimeSync.GetDiagnosticsAsync();
        // The report must name the cache file's full path after its label.
        Assert.Contains(StringResources.GetString(-1988407993) + NtpSyncCache._filePath, report);
        Assert.Contains(StringResources.GetString(-1988407616), report);
        Assert.Contains(StringResources.GetString(-1988407483), report);
    }
}
