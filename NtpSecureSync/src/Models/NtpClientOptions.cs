using System;
using System.Collections.Generic;

namespace NtpSecureSync.Models
{
    /// <summary>
    /// NTP客户端配置选项
    /// </summary>
    public class NtpClientOptions
    {
        /// <summary>
        /// NTP协议版本
        /// </summary>
        public NtpVersion Version { get; set; } = NtpVersion.Version4;

        /// <summary>
        /// 是否启用NTS
        /// </summary>
        public bool EnableNts { get; set; } = false;

        /// <summary>
        /// 是否自动降级到标准NTP
        /// </summary>
        public bool AutoDowngrade { get; set; } = true;

        /// <summary>
        /// 超时时间（毫秒）
        /// </summary>
        public int Timeout { get; set; } = 5000;

        /// <summary>
        /// 重试次数
        /// </summary>
        public int RetryCount { get; set; } = 3;

        /// <summary>
        /// 是否启用网络延迟补偿
        /// The offset formula always takes the path delay out, so this no longer changes the result.
        /// </summary>
        public bool EnableNetworkDelayCompensation { get; set; } = true;

        /// <summary>
        /// 默认NTP服务器列表
        /// </summary>
        public string[] DefaultServers { get; set; } = new[]
        {
            "time.windows.com",     // Microsoft官方
            "time.nist.gov",        // NIST官方
            "pool.ntp.org"          // NTP Pool
        };

        /// <summary>
        /// 目标时区ID (以及平台特定的替代项)
        /// 如果为null或空, 则使用系统本地时区。
        /// 例如: "China Standard Time", "Asia/Shanghai"
        /// </summary>
        public string? TargetTimeZoneId { get; set; }

        /// <summary>
        /// 获取目标时区对象
        /// </summary>
        public TimeZoneInfo TargetTimeZone
        {
            // The zone is resolved again on every read, so an invalid ID only throws when this
            // property is read. Inside a query that exception is wrapped in an NtpException.
            get
            {
                // A null, empty or whitespace ID means the system local zone.
                if (string.IsNullOrWhiteSpace(TargetTimeZoneId))
                {
                    return TimeZoneInfo.Local;
                }

                try
                {
                    // 尝试直接查找，或者在Windows/Linux间转换ID
                    return TimeZoneInfo.FindSystemTimeZoneById(GetPlatformTimeZoneId(TargetTimeZoneId));
                }
                catch (TimeZoneNotFoundException)
                {
                    // 如果找不到，抛出一个更明确的异常
                    throw new ArgumentException($"无效的时区ID: {TargetTimeZoneId}。请使用 TimeZoneInfo.GetSystemTimeZones() 获取有效的时区列表。");
                }
            }
        }

        // 简单的时区ID转换
        private static string GetPlatformTimeZoneId(string timeZoneId)
        {
            // Lookup ignores case. An ID that is not in the map, or is already in this platform's
            // form (IANA IDs hold a '/'), is passed through unchanged to FindSystemTimeZoneById.
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "China Standard Time", "Asia/Shanghai" },
                { "Eastern Standard Time", "America/New_York" },
                { "Tokyo Standard Time", "Asia/Tokyo" },
                { "Pacific Standard Time", "America/Los_Angeles" },
                // 添加反向映射
                { "Asia/Shanghai", "China Standard Time" },
                { "America/New_York", "Eastern Standard Time" },
                { "Asia/Tokyo", "Tokyo Standard Time" },
                { "America/Los_Angeles", "Pacific Standard Time" },
            };
            if (OperatingSystem.IsWindows())
            {
                return map.TryGetValue(timeZoneId, out var winId) && !winId.Contains('/') ? winId : timeZoneId;
            }
            else // Linux, macOS etc.
            {
                return map.TryGetValue(timeZoneId, out var unixId) && unixId.Contains('/') ? unixId : timeZoneId;
            }
        }
    }
}
