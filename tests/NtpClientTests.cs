/*
 * Exercises NtpClient over UDP: queries to the server at NtpServerFixture.Host and to silent
 * loopback addresses, the StatusChanged events each query raises, argument checks, detailed
 * results with time-zone conversion, the offset formula under a delayed reply, option updates, and
 * NtpPacket encoding and decoding. NewClient sets a one-second timeout and records every event, so
 * silent addresses fail fast and the event order can be asserted. The ntp collection keeps these
 * tests from running in parallel with TimeSyncTests, which uses the same server.
 */
using NtpSecureSync.Exceptions;
using NtpSecureSync.Models;
using NtpSecureSync.Services;

[Collection("ntp")]
public sealed class NtpClientTests
{
    /// <summary>
    /// Loopback addresses the tests expect no NTP server to answer, so a query to either ends in an
    /// Error event.
    /// </summary>
    private const string Silent = "127.0.0.2";
    private const string AlsoSilent = "127.0.0.3";

    private static (NtpClient Client, List<NtpStatusEventArgs> Events) NewClient()
    {
        var client = new NtpClient(new NtpClientOptions { Timeout = 1000 });
        var events = new List<NtpStatusEventArgs>();
        client.StatusChanged += (_, e) => events.Add(e);
        return (client, events);
    }

    /// <summary>
    /// Converting to UTC first lets a local or UTC result compare with UtcNow; five seconds either
    /// side absorbs query and scheduling delay.
    /// </summary>
    private static void AssertNow(DateTime time) =>
        Assert.InRange((time.ToUniversalTime() - DateTime.UtcNow).TotalSeconds, -5, 5);

    [Fact]
    public async Task TimeComesFromOneServerOrTheFirstOfAListThatAnswers()
    {
        var (client, events) = NewClient();
        AssertNow(await client.GetNetworkTimeAsync(NtpServerFixture.Host));

        // Clearing drops the first query's events, so only the list query's are compared below.
        events.Clear();
        // Silent is listed first, so the client must record its failure and move on: one Error for
        // it, then one Success for the host, in list order.
        AssertNow(await client.GetNetworkTimeAsync(new[] { Silent, NtpServerFixture.Host }));
        Assert.Equal(new[] { (Silent, NtpStatusType.Error), (NtpServerFixture.Host, NtpStatusType.Success) },
            events.Select(e => (e.Server, e.Status)));
    }

    [Fact]
    public async Task EveryServerFailingGivesTheLastErrorAfterOneEventEachAndASummary()
    {
        var (client, events) = NewClient();
        // Both servers fail; the NtpException wraps the error of the last one tried, which is why
        // its inner message names AlsoSilent.
        var ex = await Assert.ThrowsAsync<NtpException>(() => client.GetNetworkTimeAsync(new[] { Silent, AlsoSilent }));

        Assert.Contains(AlsoSilent, ex.InnerException!.Message);
        // One event per server, then a summary whose Server is the list joined with a comma and a
        // space.
        Assert.Equal(new[] { Silent, AlsoSilent, $"{Silent}, {AlsoSilent}" }, events.Select(e => e.Server));
        Assert.All(events, e => Assert.Equal(NtpStatusType.Error, e.Status));
        Assert.Equal(ex.Message, events[^1].Message);
    }

    [Fact]
    public async Task BadArgumentsAreRefusedBeforeAnyTraffic()
    {
        var (client, events) = NewClient();
        // Assert.ThrowsAsync checks the exact type, so null must give ArgumentNullException while
        // empty or blank text and an empty array give plain ArgumentException.
        await Assert.ThrowsAsync<ArgumentNullException>(() => client.GetNetworkTimeAsync((string)null!));
        await Assert.ThrowsAsync<ArgumentException>(() => client.GetNetworkTimeAsync(""));
        await Assert.ThrowsAsync<ArgumentException>(() => client.GetNetworkTimeAsync("  "));
        await Assert.ThrowsAsync<ArgumentException>(() => client.GetNetworkTimeAsync(Array.Empty<string>()));
        await Assert.ThrowsAsync<ArgumentException>(() => client.GetDetailedTimeAsync(" "));
        Assert.Empty(events);
    }

    [Fact]
    public async Task DetailedTimeReportsTheServerAndConvertsToTheTargetZone()
    {
        // Asia/Tokyo is UTC+9 with no daylight saving, so ServerTime should be nine hours ahead of
        // UtcNow; 8.99 to 9.01 hours allows about 36 seconds either way.
        var client = new NtpClient(new NtpClientOptions { TargetTimeZoneId = "Asia/Tokyo" });
        var info = await client.GetDetailedTimeAsync(NtpServerFixture.Host);

        Assert.True(info.IsSyncSuccessful);
        Assert.Equal(8, info.Stratum);
        Assert.Equal(NtpVersion.Version4, info.Version);
        Assert.InRange(info.RoundTripDelay.TotalMilliseconds, 0, 1000);
        Assert.InRange((info.ServerTime - DateTime.UtcNow).TotalHours, 8.99, 9.01);

        // The options object is changed in place, and an unknown zone then makes the next query
        // fail with NtpException.
        client.Options.TargetTimeZoneId = "Nowhere/Unknown";
        await Assert.ThrowsAsync<NtpException>(() => client.GetDetailedTimeAsync(NtpServerFixture.Host));
    }

    [Fact]
    public async Task TheOffsetIsNotBiasedByASymmetricPathDelay()
    {
        // A server whose request and reply each take 200 ms on the way, with the same clock as ours.
        using var server = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Parse("127.0.0.4"), 123));
        var reply = Task.Run(async () =>
        {
            var request = await server.ReceiveAsync();
            await Task.Delay(200);
            var data = new byte[48];
            // In NTP's first byte, 0x24 means leap indicator 0, version 4, mode 4 (server); byte 1
            // is the stratum.
            data[0] = 0x24;
            data[1] = 1;
            // The transmit timestamp is written between the two 200 ms delays, so it stamps the
            // midpoint of the exchange; bytes 40 to 43 hold seconds since 1900 and 44 to 47 the
            // fraction in units of 2^-32 s.
            var now = DateTime.UtcNow - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(data.AsSpan(40), (uint)now.TotalSeconds);
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(data.AsSpan(44), (uint)(now.TotalSeconds % 1 * 4294967296.0));
            await Task.Delay(200);
            await server.SendAsync(data, request.RemoteEndPoint);
        });

        var info = await new NtpClient().GetDetailedTimeAsync("127.0.0.4");
        await reply;
        // With t1 = 0, t2 = t3 ≈ 200 and t4 ≈ 400 ms, delay = (400 − 0) − (200 − 200) = 400 ms and
        // offset = ((200 − 0) + (200 − 400)) / 2 = 0; the bounds leave room for scheduling.
        Assert.InRange(info.RoundTripDelay.TotalMilliseconds, 350, 1000);
        Assert.InRange(info.TimeOffset.TotalMilliseconds, -100, 100);
    }

    [Fact]
    public async Task UpdatedOptionsApplyToTheNextQuery()
    {
        var client = new NtpClient();
        // A null argument is refused synchronously, before any task is returned.
        Assert.Throws<ArgumentNullException>(() => client.UpdateOptions(null!));

        client.UpdateOptions(new NtpClientOptions { Version = NtpVersion.Version3 });
        Assert.Equal(NtpVersion.Version3, (await client.GetDetailedTimeAsync(NtpServerFixture.Host)).Version);
    }

    [Fact]
    public void PacketEncodesRequestsAndDecodesTimestamps()
    {
        // 0x23 is leap indicator 0, version 4, mode 3 (client); 0x1B is the same with version 3.
        Assert.Equal(0x23, NtpPacket.CreateClientRequest(NtpVersion.Version4).RawData[0]);
        Assert.Equal(0x1B, NtpPacket.CreateClientRequest(NtpVersion.Version3).RawData[0]);
        // A reply one byte short of the 48-byte NTP header is refused.
        Assert.Throws<ArgumentException>(() => NtpPacket.FromServerResponse(new byte[47]));

        var data = new byte[48];
        // Big-endian 0xE8754700 is 3,900,000,000 seconds, and a fraction of 0x80000000 is half of
        // 2^32, that is 500 ms.
        new byte[] { 0xE8, 0x75, 0x47, 0x00, 0x80, 0x00, 0x00, 0x00 }.CopyTo(data, 40);
        var epoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        Assert.Equal(epoch.AddSeconds(3_900_000_000).AddMilliseconds(500), NtpPacket.FromServerResponse(data).GetTransmitTimestamp());

        // The example in NtpClient: t1 = 0 ms, t2 = t3 = 150 ms, t4 = 100 ms.
        var t1 = DateTime.UnixEpoch;
        var t2 = t1.AddMilliseconds(150);
        var t4 = t1.AddMilliseconds(100);
        var packet = new NtpPacket();
        // Delay = (t4 − t1) − (t3 − t2) = 100 − 0 = 100 ms; offset = ((t2 − t1) + (t3 − t4)) / 2 =
        // (150 + 50) / 2 = 100 ms.
        Assert.Equal(TimeSpan.FromMilliseconds(100), packet.GetRoundTripDelay(t1, t2, t2, t4));
        Assert.Equal(TimeSpan.FromMilliseconds(100), packet.GetTimeOffset(t1, t2, t2, t4));
    }
}
