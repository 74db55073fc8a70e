/*
 * Tests PageLoader against a loopback listener that answers every connection with HTTP 204 and
 * closes, plus a port whose listener was opened and closed again. It checks that the first
 * answering host makes the network available, that failures count up in a row under one
 * first-failure time, that a failure pauses the loader and starts a retry countdown from 5 to 0
 * ending in a Completed event, and that a success resets both.
 */
using System.Net;
using System.Net.Sockets;

public sealed class PageLoaderTests : IDisposable
{
    /// <summary>
    /// Port 0 lets the system pick a free port, read back through Port after Start.
    /// </summary>
    private readonly TcpListener listener = new(IPAddress.Loopback, 0);

    public PageLoaderTests()
    {
        listener.Start();
        // Not awaited; the loop ends when Dispose stops the listener and the pending accept throws
        // one of the two swallowed exceptions.
        _ = ServeAsync();
    }

    private int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    private async Task ServeAsync()
    {
        try
        {
            while (true)
            {
                using var client = await listener.AcceptTcpClientAsync();
                var stream = client.GetStream();
                // Reads the request once, up to 4096 bytes, without parsing it, before replying.
                await stream.ReadAsync(new byte[4096]);
                await stream.WriteAsync("HTTP/1.1 204 No Content\r\nConnection: close\r\n\r\n"u8.ToArray());
            }
        }
        catch (ObjectDisposedException)
        {
        }
        catch (SocketException)
        {
        }
    }

    /// <summary>
    /// Returns the URL of a port that had a listener a moment ago and now has none, so connecting
    /// to it is refused.
    /// </summary>
    private static string ClosedPort()
    {
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        closed.Stop();
        return $"http://127.0.0.1:{((IPEndPoint)closed.LocalEndpoint).Port}/";
    }

    public void Dispose() => listener.Stop();

    [Fact]
    public async Task TheFirstHostThatAnswersMakesTheNetworkAvailable()
    {
        var loader = new PageLoader { Hosts = [ClosedPort(), $"http://localhost:{Port}/"] };
        var result = await loader.CheckNetworkAsync(checkDns: true, checkHttp: true);

        Assert.True(result.IsAvailable());
        // The connected host is reported as the host name, not the whole URL.
        Assert.Equal("localhost", result.GetConnectedHost());
        Assert.InRange(result.GetResponseTime(), 0, 5000);
        Assert.Equal(0, result.GetConsecutiveFailures());
        Assert.False(loader.IsPaused);
        Assert.Contains("localhost", loader.GetStatusSummary());
    }

    [Fact]
    public async Task FailuresCountInARowAndTheRetryFollowsItsCountdown()
    {
        var loader = new PageLoader { Hosts = [ClosedPort()] };
        var seconds = new List<int>();
        var retried = new TaskCompletionSource<PageLoader.LoadResult>();
        // The handlers may run off the test's thread, so the list is locked on write and read.
        loader.NextRetrySecondsChanged += (_, s) => { lock (seconds) seconds.Add(s); };
        loader.Completed += (_, r) => retried.TrySetResult(r);

        var first = await loader.CheckNetworkAsync(checkDns: false, checkHttp: true);
        Assert.False(first.IsAvailable());
        Assert.Equal(1, first.GetConsecutiveFailures());
        Assert.True(loader.IsPaused);
        var second = await loader.CheckNetworkAsync(checkDns: false, checkHttp: true);
        Assert.Equal(2, second.GetConsecutiveFailures());
        Assert.Equal(first.GetFirstFailureTime(), second.GetFirstFailureTime());

        // This third failure comes from the automatic retry, not from a call by the test; 15
        // seconds bounds the wait.
        var third = await retried.Task.WaitAsync(TimeSpan.FromSeconds(15));
        Assert.Equal(3, third.GetConsecutiveFailures());
        Assert.Equal(first.GetFirstFailureTime(), third.GetFirstFailureTime());
        lock (seconds)
            Assert.Equal([5, 4, 3, 2, 1, 0], seconds.Take(6));

        loader.Hosts = [$"http://127.0.0.1:{Port}/"];
        var back = await loader.CheckNetworkAsync(checkDns: false, checkHttp: true);
        Assert.Equal(0, back.GetConsecutiveFailures());
        // A success resets the first-failure time to the default DateTime.
        Assert.Equal(default, back.GetFirstFailureTime());
    }
}
