using System;
using NtpSecureSync.Models;

namespace NtpSecureSync.Interfaces
{
    /// <summary>
    /// NTP时间同步信息
    /// </summary>
    public class NtpTimeInfo
    {
        /// <summary>
        /// 服务器报告的时间 (已转换为目标时区)
        /// </summary>
        public DateTime ServerTime { get; set; }

        /// <summary>
        /// 本地时间 (已转换为目标时区)
        /// </summary>
        public DateTime LocalTime { get; set; }

        /// <summary>
        /// 网络往返延迟
        /// </summary>
        public TimeSpan RoundTripDelay { get; set; }

        /// <summary>
        /// 时间偏移量
        /// </summary>
        public TimeSpan TimeOffset { get; set; }

        /// <summary>
        /// NTP服务器层级
        /// </summary>
        public byte Stratum { get; set; }

        /// <summary>
        /// 是否启用了NTS加密
        /// </summary>
        public bool IsNtsEnabled { get; set; }

        /// <summary>
        /// 使用的NTP协议版本
        /// </summary>
        public NtpVersion Version { get; set; }

        /// <summary>
        /// 上次同步时间
        /// </summary>
        public DateTime LastSyncTime { get; set; }

        /// <summary>
        /// 是否同步成功
        /// </summary>
        public bool IsSyncSuccessful { get; set; }

        /// <summary>
        /// 时间同步的预估误差(毫秒)
        /// </summary>
        public double EstimatedError { get; set; }

        /// <summary>
        /// 时区信息
        /// </summary>
        public TimeZoneInfo TimeZone { get; set; } = TimeZoneInfo.Local;
    }
}
