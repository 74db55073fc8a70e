/*
 * Queries NTP servers over UDP port 123 and turns one reply into server time, local time, delay
 * and offset figures in the configured time zone. The parameterless and single-server overloads
 * both feed into the array overload. That overload tries the servers in order through
 * GetDetailedTimeAsync, raises StatusChanged for each attempt and returns the first server time it
 * obtains. GetDetailedTimeAsync takes the NTS path only when the options enable it and the system
 * reports Windows 10 or later, and it falls back to plain NTP when AutoDowngrade allows. The
 * options object is read again at each step of a request.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using NtpSecureSync.Interfaces;
using NtpSecureSync.Models;
using NtpSecureSync.Exceptions;

namespace NtpSecureSync.Services
{
    /// <summary>
    /// NTP客户端实现
    /// </summary>
    public class NtpClient : INtpClient
    {
        /// <summary>
        /// Never null: both constructors and UpdateOptions guarantee an instance.
        /// </summary>
        private NtpClientOptions _options;

        /// <summary>
        /// NTP状态更改事件
        /// </summary>
        public event EventHandler<NtpStatusEventArgs> StatusChanged;

        /// <summary>
        /// 创建NTP客户端实例
        /// </summary>
        public NtpClient()
        {
            _options = new NtpClientOptions();
        }

        /// <summary>
        /// 创建NTP客户端实例
        /// </summary>
        /// <param name="options">NTP客户端配置</param>
        public NtpClient(NtpClientOptions options)
        {
            // A null options argument is replaced by defaults, whereas UpdateOptions refuses null.
            _options = options ?? new NtpClientOptions();
        }

        /// <summary>
        /// 获取当前配置
        /// </summary>
        public NtpClientOptions Options => _options;

        /// <summary>
        /// 更新配置
        /// </summary>
        /// <param name="options">新配置</param>
        public void UpdateOptions(NtpClientOptions options)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }

        /// <summary>
        /// 获取标准网络时间
        /// </summary>
        public Task<DateTime> GetNetworkTimeAsync()
        {
            // Uses the servers in the current options' DefaultServers order.
            return GetNetworkTimeAsync(_options.DefaultServers);
        }

        /// <summary>
        /// 从指定NTP服务器获取网络时间
        /// </summary>
        /// <param name="ntpServer">NTP服务器地址</param>
        public Task<DateTime> GetNetworkTimeAsync(string ntpServer)
        {
            ArgumentNullException.ThrowIfNull(ntpServer, nameof(ntpServer));
            // The null check comes first, so a null argument raises ArgumentNullException, while
            // empty or whitespace text raises ArgumentException.
            if (string.IsNullOrWhiteSpace(ntpServer))
                throw new ArgumentException("NTP服务器地址不能为空", nameof(ntpServer));

            return GetNetworkTimeAsync(new[] { ntpServer });
        }

        /// <summary>
        /// 从多个NTP服务器获取网络时间，返回第一个成功的结果
        /// </summary>
        /// <param name="ntpServers">NTP服务器地址列表</param>
        public async Task<DateTime> GetNetworkTimeAsync(string[] ntpServers)
        {
            ArgumentNullException.ThrowIfNull(ntpServers, nameof(ntpServers));
            // An empty array is rejected here, so the loop below runs at least once.
            if (!ntpServers.Any())
                throw new ArgumentException("NTP服务器列表不能为空", nameof(ntpServers));

            Exception? lastException = null;
            foreach (var server in ntpServers)
            {
                try
                {
                    // A failure on one server does not stop the loop; the next server is tried.
                    var timeInfo = await GetDetailedTimeAsync(server).ConfigureAwait(false);
                    // This runs inside the try, so if a handler throws, the attempt counts as a
                    // failure and the next server is tried.
                    OnStatusChanged(new NtpStatusEventArgs(server, NtpStatusType.Success, null));
                    // Returns the server time already converted to the target time zone, not UTC.
                    return timeInfo.ServerTime;
                }
                catch (Exception ex)
                {
                    // Each failing server gets its own Error event; only the last failure is kept
                    // for the final exception.
                    OnStatusChanged(new NtpStatusEventArgs(server, NtpStatusType.Error, ex.Message));
                    lastException = ex;
                }
            }

            // The final message carries only the last server's error text, so earlier failures are
            // visible only through the per-server events.
            var errorMessage = lastException != null
                ? $"无法从任何NTP服务器获取时间: {lastException.Message}"
                : "无法从任何NTP服务器获取时间";

            var finalException = lastException != null
                ? new NtpException(errorMessage, lastException)
                : new NtpException(errorMessage);

            // The summary event names all servers joined by ", ", for example "a, b".
            OnStatusChanged(new NtpStatusEventArgs(
                string.Join(", ", ntpServers),
                NtpStatusType.Error,
                finalException.Message));

            throw finalException;
        }

        /// <summary>
        /// 获取详细的NTP时间信息
        /// </summary>
        /// <param name="ntpServer">NTP服务器地址</param>
        public async Task<NtpTimeInfo> GetDetailedTimeAsync(string ntpServer)
        {
            ArgumentNullException.ThrowIfNull(ntpServer, nameof(ntpServer));
            if (string.IsNullOrWhiteSpace(ntpServer))
                throw new ArgumentException("NTP服务器地址不能为空", nameof(ntpServer));

            // If the options enable NTS but the system check fails, the request goes straight to
            // plain NTP without an attempt.
            if (_options.EnableNts && IsNtsSupported())
            {
                try
                {
                    // The NTS path always faults with NotImplementedException. With AutoDowngrade
                    // true, the filter catches it and plain NTP runs. With AutoDowngrade false,
                    // the exception passes unchanged to the caller.
                    return await GetTimeWithNtsAsync(ntpServer).ConfigureAwait(false);
                }
                catch when (_options.AutoDowngrade)
                {
                    // NTS失败时降级到标准NTP
                    return await GetTimeWithNtpAsync(ntpServer).ConfigureAwait(false);
                }
            }

            return await GetTimeWithNtpAsync(ntpServer).ConfigureAwait(false);
        }

        private async Task<NtpTimeInfo> GetTimeWithNtpAsync(string ntpServer)
        {
            try
            {
                // The socket is IPv4 only, so a host name must resolve to an IPv4 address.
                using (var socket = new Socket(
                    AddressFamily.InterNetwork,
                    SocketType.Dgram,
                    ProtocolType.Udp))
                {
                    // 连接到NTP服务器
                    await socket.ConnectAsync(ntpServer, 123).ConfigureAwait(false);
                    // These timeouts govern synchronous socket calls; the asynchronous receive
                    // below is bounded by the cancellation token instead.
                    socket.ReceiveTimeout = _options.Timeout;
                    socket.SendTimeout = _options.Timeout;

                    // 创建请求包
                    var requestPacket = NtpPacket.CreateClientRequest(_options.Version);
                    // t1 is read just before sending, so it includes as little local work as
                    // possible in the measured delay.
                    var t1 = DateTime.UtcNow;
                    await socket.SendAsync(
                        new ArraySegment<byte>(requestPacket.RawData),
                        SocketFlags.None).ConfigureAwait(false);

                    // 接收响应包
                    var responseData = new byte[48];
                    using (var receiveCts = new CancellationTokenSource())
                    {
                        // A timeout of zero or less sets no cancellation, so the receive waits
                        // until a reply arrives.
                        if (_options.Timeout > 0)
                            receiveCts.CancelAfter(_options.Timeout);
                        // A cancelled receive throws OperationCanceledException, which the general
                        // catch wraps in an NtpException.
                        await socket.ReceiveAsync(
                            new ArraySegment<byte>(responseData),
                            SocketFlags.None,
                            receiveCts.Token).ConfigureAwait(false);
                    }
                    // t4 is read right after the reply arrives and before parsing, so parsing time
                    // stays out of the delay.
                    var t4 = DateTime.UtcNow;

                    // 解析响应
                    var responsePacket = NtpPacket.FromServerResponse(responseData);
                    var t2 = responsePacket.GetTransmitTimestamp();
                    var t3 = t2; // 在SNTP中，t2和t3通常是相同的

                    // 计算往返延迟和时间偏移
                    var roundTripDelay = responsePacket.GetRoundTripDelay(t1, t2, t3, t4);
                    // Example: t1 = 0 ms, t2 = t3 = 150 ms, t4 = 100 ms gives a delay of 100 ms
                    // and an offset of (150 + (50)) / 2 = 100 ms. The formula already takes the
                    // path delay out, which is the network delay compensation.
                    var timeOffset = responsePacket.GetTimeOffset(t1, t2, t3, t4);

                    // 这是服务器报告的在UTC时区的时间
                    var serverUtcTime = t2;

                    // 将服务器时间转换为目标时区
                    var serverTime = TimeZoneInfo.ConvertTime(serverUtcTime, TimeZoneInfo.Utc, _options.TargetTimeZone);

                    // 将本地UTC时间转换为目标时区
                    var localTime = TimeZoneInfo.ConvertTime(DateTime.UtcNow, TimeZoneInfo.Utc, _options.TargetTimeZone);

                    // 计算预估误差（通常是往返延迟的一半）
                    var estimatedError = roundTripDelay.TotalMilliseconds / 2;

                    // LastSyncTime is UTC, while ServerTime and LocalTime are in the target zone.
                    // Version is cast straight from the reply's three-bit field.
                    return new NtpTimeInfo
                    {
                        ServerTime = serverTime,
                        LocalTime = localTime,
                        RoundTripDelay = roundTripDelay,
                        TimeOffset = timeOffset,
                        Stratum = responsePacket.Stratum,
                        IsNtsEnabled = false,
                        Version = (NtpVersion)responsePacket.VersionNumber,
                        LastSyncTime = DateTime.UtcNow,
                        IsSyncSuccessful = true,
                        EstimatedError = estimatedError,
                        TimeZone = _options.TargetTimeZone
                    };
                }
            }
            catch (SocketException ex)
            {
                // Includes name resolution and connection failures raised by ConnectAsync.
                throw new NtpException($"无法连接到NTP服务器: {ntpServer}", ex);
            }
            catch (Exception ex)
            {
                // Also wraps a malformed reply, a receive timeout and an invalid TargetTimeZoneId,
                // so callers see NtpException for all of them.
                throw new NtpException($"从NTP服务器获取时间时发生错误: {ntpServer}", ex);
            }
        }

        /// <summary>
        /// Returns a task that is already faulted with NotImplementedException.
        /// </summary>
        private async Task<NtpTimeInfo> GetTimeWithNtsAsync(string ntpServer)
        {
            return await Task.FromException<NtpTimeInfo>(new NotImplementedException("NTS功能尚未实现")).ConfigureAwait(false);
        }

        /// <summary>
        /// True only when the OS reports the Win32NT platform with a major version of 10 or more.
        /// </summary>
        private bool IsNtsSupported()
        {
            // 检查操作系统是否为Windows 10及以上版本
            var osVersion = Environment.OSVersion;
            return osVersion.Platform == PlatformID.Win32NT &&
                   osVersion.Version.Major >= 10;
        }

        private void OnStatusChanged(NtpStatusEventArgs args)
        {
            // Handlers run synchronously on whichever thread finished the await, which may be a
            // thread-pool thread because of ConfigureAwait(false).
            StatusChanged?.Invoke(this, args);
        }
    }
}
