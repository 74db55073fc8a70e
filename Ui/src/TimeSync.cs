/*
 * Finds the current time by asking a rotating list of NTP servers, then falls back to a saved
 * estimate, an HTTP Date header and finally a raw UDP NTP query. SyncWithRetriesAsync is the
 * central path. It walks the server list with growing delays between attempts and lets a
 * per-server ServerState, kept in a shared dictionary, decide whether each server is queried. It
 * also records the index of the server that answered, so the next call starts one past it.
 * Successful NTP and HTTP results are written through NtpSyncCache, which the fallback and
 * GetDiagnosticsAsync read back.
 */
using System;
using System.Threading.Tasks;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using Serilog;
using System.Text;
using System.IO;
using NtpSecureSync.Services;
using NtpSecureSync.Models;
using System.Net.Http;
using System.Collections.Concurrent;
using System.Net.Http.Headers;

public static class TimeSync {
    /// <summary>
    /// The order of this list matters, because rotation works on indices taken modulo its length.
    /// </summary>
    private static readonly string[] NtpServers = new[] {
        StringResources.GetString(-1988409197),
        StringResources.GetString(-1988407843),
        StringResources.GetString(-1988409208),
        StringResources.GetString(-1988409221)
    };

    
    // Thread-safe HttpClient instance
    private static readonly HttpClient SharedHttpClient = new HttpClient() {
        Timeout = TimeSpan.FromSeconds(5)
    };
    
    // Synchronization state per server
    private static readonly ConcurrentDictionary<string, ServerState> ServerStates = new();
    /// <summary>
    /// A value of -1 means no server has answered yet, so GetNextServerIndex yields (-1 + 1) % n =
    /// 0 and rotation begins at the first server.
    /// </summary>
    private static int lastSuccessfulServerIndex = -1;
    
    // Server rotation
    private static int GetNextServerIndex() => (lastSuccessfulServerIndex + 1) % NtpServers.Length;
    private static int GetCurrentServerIndex() => lastSuccessfulServerIndex != -1 
        ? lastSuccessfulServerIndex 
        : 0;
    
    // NTP client with network delay compensation
    private static readonly NtpClient SecureNtpClient = new(new NtpClientOptions {
        DefaultServers = NtpServers,
        Timeout = 5000,
        EnableNetworkDelayCompensation = true
    });

    // Use a static constructor to ensure synchronization is only launched once
    static TimeSync() {
        // A static constructor runs once, before the first member access, so the first public call
        // also starts this unawaited sync, which may run alongside the caller's own sync.
        Task.Run(async () => await RunBackgroundSync());
    }

    // First try multiple NTP servers with exponential backoff
    public static async Task<DateTimeOffset?> SyncWithRetriesAsync(int maxAttempts) {
        foreach (string knownServer in NtpServers) {
            ServerStates.TryAdd(knownServer, new ServerState());
        }

        // No delay comes before attempt 0. Attempts 1, 2 and 3 wait 1000, 2000 and 4000 ms, and
        // attempt 4 and later are capped at 5000 ms.
        for (int attempt = 0; attempt < maxAttempts; attempt++) {
            if (attempt > 0) 
                await Task.Delay((int)Math.Min(1000 * Math.Pow(2, attempt-1), 5000));
            
            // Rotation starts one past the last good server, and each further attempt within one
            // call asks the server after the one before.
            int serverIndex = (GetNextServerIndex() + attempt) % NtpServers.Length;
            // With four servers and lastSuccessfulServerIndex 2, attempts 0, 1 and 2 query indices
            // 3, 0 and 1. When the index is -1, they query 0, 1 and 2.
            string server = NtpServers[serverIndex];
            try {
                var state = ServerStates.GetOrAdd(
                    server, 
                    _ => new ServerState());
                
                // When the server is not due, the attempt makes no query and records nothing, but
                // the backoff delay has already been spent.
                if (state.ShouldRefresh()) {
                    Stopwatch stopwatch = Stopwatch.StartNew();
                    var timeInfo = await SecureNtpClient.GetDetailedTimeAsync(server);
                    stopwatch.Stop();
                    
                    if (timeInfo.IsSyncSuccessful) {
                        // The value stored as the offset is the elapsed round-trip time in
                        // milliseconds. Setting dirty to true makes the server eligible on every
                        // later call.
                        state.MarkSynced(
                            stopwatch.ElapsedMilliseconds);
                        
                        // Track successful server
                        lastSuccessfulServerIndex = serverIndex;
                        
                        // Cache these results
                        NtpSyncCache.SaveNtpSync(
                            new DateTimeOffset(timeInfo.ServerTime),
                            stopwatch.ElapsedMilliseconds);
                        
                        // ServerTime is a DateTime, so the offset of the result follows its Kind:
                        // zero for Utc, the local offset otherwise.
                        return new DateTimeOffset(timeInfo.ServerTime);
                    }
                    
                    // Only a query that reports no success counts as a failure; an attempt that
                    // ShouldRefresh declined does not restart the 30-second wait.
                    state.RecordFailure();
                }
            }
            catch (Exception ex) {
                // The failure is charged to the server that was queried. The indexer relies on the
                // TryAdd loop above having created every entry.
                ServerStates[server].RecordFailure();
                Log.Error(StringResources.GetString(-1988408257) + ex.Message);
            }
        }
        
        // The fallbacks are tried in a fixed order: saved estimate, then HTTP, then UDP NTP. Each
        // one is reached only when the one before it yields nothing.
        try {
            // Check cache first before trying other methods
            var cachedTime = NtpSyncCache.LoadEstimatedTime();
            if (cachedTime.HasValue) {
                Log.Information($"{StringResources.GetString(-1988408299)}{cachedTime.Value}");
                return cachedTime;
            }
            
            // Try HTTP approach before UDP
            var httpTime = await GetHttpTimeAsync();
            if (httpTime.HasValue)
            {
                Log.Information($"{StringResources.GetString(-1988407820)}{httpTime.Value}");
                return httpTime;
            }

            // As an absolute last resort, use the legacy NTP method
            return QueryNtpServer(StringResources.GetString(-1988407843));
        }
        catch (Exception ex) {
            Log.Error(StringResources.GetString(-1988407884) + ex.Message);
            return null;
        }
    }

    // Legacy NTP implementation
    public static DateTimeOffset QueryNtpServer(string host)
    {
        // The request is the standard 48-byte NTP packet. 0x1B sets leap indicator 0, version 3
        // and mode 3 (client).
        byte[] ntpData = new byte[48];
        ntpData[0] = 0x1B;

        // The first IPv4 address is used, because the socket below is IPv4.
        IPAddress address = Array.Find(Dns.GetHostEntry(host).AddressList, a => a.AddressFamily == AddressFamily.InterNetwork);
        // When the host has no IPv4 address, Find returns null and this constructor throws. That,
        // and any DNS failure, happens outside the try below, so it reaches the caller without
        // being logged here.
        IPEndPoint endPoint = new IPEndPoint(address, 123);

        try
        {
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // On a 3-second timeout, Receive throws a SocketException. The catch logs it and
                // rethrows.
                socket.ReceiveTimeout = 3000;
                socket.SendTimeout = 3000;
                socket.Connect(endPoint);
                socket.Send(ntpData);
                // The reply overwrites the request buffer, which is 48 bytes, the size of an NTP
                // reply.
                socket.Receive(ntpData);
            }

            // Bytes 40–47 hold the transmit timestamp: 32-bit seconds since 1900, then a 32-bit
            // binary fraction. Both are big-endian on the wire, while BitConverter reads in host
            // order.
            ulong intPart = BitConverter.ToUInt32(ntpData, 40);
            ulong fractPart = BitConverter.ToUInt32(ntpData, 44);

            intPart = SwapEndianness(intPart);
            fractPart = SwapEndianness(fractPart);

            // The fraction is scaled by 1000 / 2^32. For example, a fraction of 0x80000000 adds
            // 500 ms.
            ulong milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

            DateTime ntpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return ntpEpoch.AddMilliseconds((long)milliseconds);
        }
        catch (Exception ex)
        {
            Log.Error(StringResources.GetString(-1988407884) + ex.Message);
            throw;
        }
    }

    /// <summary>
    /// The four low bytes are reversed unconditionally, so 0x11223344 becomes 0x44332211 and
    /// anything above bit 31 is dropped.
    /// </summary>
    private static uint SwapEndianness(ulong value)
    {
        return (uint)(((value & 0xFF) << 24) + ((value & 0xFF00) << 8) +
            ((value & 0xFF0000) >> 8) + ((value & 0xFF000000) >> 24));
    }

    // Network diagnostics to help troubleshoot time synchronization issues
    public static async Task<string> GetDiagnosticsAsync() {
        // Every step appends to this report, and exceptions are caught and appended as well, so
        // the method returns a report instead of throwing.
        var report = new StringBuilder();
        report.AppendLine(StringResources.GetString(-1988407889));
        
        try {
            // Get the path to our saved time file
            var timeFilePath = NtpSyncCache._filePath;
            
            report.AppendLine(StringResources.GetString(-1988407958));
            
            if (File.Exists(timeFilePath)) {
                var fileInfo = new FileInfo(timeFilePath);
                report.AppendLine($"{StringResources.GetString(-1988407993)}{timeFilePath}");
                report.AppendLine($"{StringResources.GetString(-1988408030)}{fileInfo.Length}{StringResources.GetString(-1988408035)}");
                report.AppendLine($"{StringResources.GetString(-1988408054)}{fileInfo.CreationTime}");
                report.AppendLine($"{StringResources.GetString(-1988407579)}{fileInfo.LastWriteTime}");
                
                var estimatedTime = NtpSyncCache.LoadEstimatedTime();
                if (estimatedTime.HasValue) {
                    report.AppendLine($"{StringResources.GetString(-1988407616)}{estimatedTime.Value}");
                }
            } else {
                report.AppendLine(StringResources.GetString(-1988407617));
            }
            
            report.AppendLine(StringResources.GetString(-1988407652));
            
            // This call shares the server states and rotation index with every other sync, so it
            // may be answered by the saved estimate without any network query.
            var firstTime = await SyncWithRetriesAsync(3);
            if (firstTime.HasValue) {
                report.AppendLine($"{StringResources.GetString(-1988407681)}{firstTime.Value}");
                
                // Additional info
                var lastWrite = File.GetLastWriteTime(timeFilePath);
                if (lastWrite < DateTime.Now.AddSeconds(-10)) {
                    report.AppendLine(StringResources.GetString(-1988407740));
                } else {
                    report.AppendLine(StringResources.GetString(-1988407775));
                }
            } else {
                report.AppendLine(StringResources.GetString(-1988407802));
                // The second sync is skipped when the first finds no time at all, so firstTime is
                // known to be set further down.
                return report.ToString();
            }

            report.AppendLine(StringResources.GetString(-1988407321));
            // A wait of 5000 ms lets the two results be compared against a known gap.
            await Task.Delay(5000);

            // Second attempt with potential different result
            var secondTime = await SyncWithRetriesAsync(3);
            if (secondTime.HasValue) {
                report.AppendLine($"{StringResources.GetString(-1988407356)}{secondTime.Value}");
                
                var differenceMs = (secondTime.Value - firstTime.Value).TotalMilliseconds;
                report.AppendLine($"{StringResources.GetString(-1988407389)}{differenceMs}{StringResources.GetString(-1988407422)}");
                // The deviation from the 5000 ms wait is shown; for example, a difference of 5120
                // ms reports 120. Retries and network time inside the second sync add to this
                // figure.
                report.AppendLine($"{StringResources.GetString(-1988407451)}{Math.Abs(differenceMs - 5000)}{StringResources.GetString(-1988407460)}");
            }
            
            report.AppendLine(StringResources.GetString(-1988407483));
        }
        catch (Exception ex) {
            report.AppendLine($"{StringResources.GetString(-1988407496)}{ex.Message}");
        }
        
        return report.ToString();
    }

    // Background synchronization started by the static constructor
    private static async Task RunBackgroundSync() {
        try {
            // The result is discarded, so only the side effects of the sync take effect: the
            // cache, the rotation index and the server states.
            await SyncWithRetriesAsync(3); // Quick attempt for fast startup
        }
        catch (Exception ex) {
            Log.Error(ex, StringResources.GetString(-1988408256));
        }
    }

    // Tracks the synchronization state of a single server
    private sealed class ServerState {
        /// <summary>
        /// This field stays at DateTime.MinValue until the first failure, because only
        /// RecordFailure sets it.
        /// </summary>
        private DateTime lastSync;
        private double offset;
        private int failureCount = 0;
        /// <summary>
        /// Starting as dirty means a newly added server is queried on its first attempt.
        /// </summary>
        private bool dirty = true;
        
        public bool IsDirty() => dirty;
        public void SetDirty(bool value) => dirty = value;
        
        public DateTime GetLastSync() => lastSync;
        public void SetLastSync(DateTime value) => lastSync = value;
        
        public double GetOffset() => offset;
        public void SetOffset(double value) => offset = value;
        
        public int GetFailureCount() => failureCount;
        public void SetFailureCount(int value) => failureCount = value;
        
        public void MarkSynced(double newOffset) {
            SetDirty(true);
            SetOffset(newOffset);
            SetFailureCount(0);
        }
        
        public void RecordFailure() {
            SetLastSync(DateTime.UtcNow);
            SetFailureCount(GetFailureCount() + 1);
            // The first two consecutive failures leave dirty as it is, so the server is retried at
            // once. The third clears dirty, and since lastSync was just set, ShouldRefresh is
            // false for 30 seconds. Each later failure restarts that wait until MarkSynced resets
            // the count.
            if (GetFailureCount() >= 3) {
                SetDirty(false);
            }
        }
        
        public bool ShouldRefresh() => IsDirty() || 
                                          (DateTime.UtcNow - GetLastSync()) > TimeSpan.FromSeconds(30);
    }

    // Get time using HTTP requests instead of raw NTP
    private static async Task<DateTimeOffset?> GetHttpTimeAsync()
    {
        // Query multiple services for redundancy
        var services = new[]
        {
            StringResources.GetString(-1988410257),
            StringResources.GetString(-1988407843)
        };

        // Services are tried in order, and the first response that carries a Date header wins.
        foreach (var service in services) {
            try {
                long timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                // The millisecond timestamp makes each URL different, so caches keyed on the URL
                // cannot serve an old response.
                string url = service.Contains(StringResources.GetString(-1988410257))
                    ? $"{service}{StringResources.GetString(-1988407549)}{timestamp}"
                    : $"{service}{StringResources.GetString(-1988407529)}{timestamp}";

                // Add cache-control headers to prevent caching
                using (var request = new HttpRequestMessage(HttpMethod.Head, url)) {
                    // A HEAD request with ResponseHeadersRead is enough, because only the Date
                    // header is read.
                    request.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };
                    request.Headers.Pragma.ParseAdd(StringResources.GetString(-1988407537));

                    using (var response = await SharedHttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead)) {
                        // The status code is not checked, so any response with a Date header is
                        // accepted. HTTP dates have one-second resolution, and 0 is saved as the
                        // elapsed time.
                        if (response.Headers.Date.HasValue) {
                            var serverDate = response.Headers.Date.Value;
                            NtpSyncCache.SaveNtpSync(serverDate, 0);
                            Log.Information($"{StringResources.GetString(-1988409090)}{serverDate}{StringResources.GetString(-1988409126)}{service}");
                            return serverDate;
                        }
                    }
                }
            }
            catch (Exception ex) {
                // A timeout from the 5-second HttpClient surfaces here as an exception, and the
                // loop moves on to the next service.
                Log.Warning($"{StringResources.GetString(-1988409145)}{service}{StringResources.GetString(-1988409174)}{ex.Message}");
            }
        }
        // Null is returned only when no service answered with a Date header.
        return null;
    }
}
