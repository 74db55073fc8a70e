using System;

namespace NtpSecureSync.Models
{
    /// <summary>
    /// NTP状态变更事件参数
    /// </summary>
    public class NtpStatusEventArgs : EventArgs
    {
        /// <summary>
        /// 创建NTP状态事件参数实例
        /// </summary>
        /// <param name="server">NTP服务器地址</param>
        /// <param name="status">状态类型</param>
        /// <param name="message">状态消息</param>
        public NtpStatusEventArgs(string server, NtpStatusType status, string? message)
        {
            Server = server;
            Status = status;
            Message = message;
            // This is local time of day, taken when the event is raised, unlike the UTC
            // LastSyncTime in NtpTimeInfo.
            Timestamp = DateTime.Now;
        }

        /// <summary>
        /// NTP服务器地址
        /// </summary>
        public string Server { get; }

        /// <summary>
        /// 状态类型
        /// </summary>
        public NtpStatusType Status { get; }

        /// <summary>
        /// 状态消息
        /// </summary>
        public string? Message { get; }

        /// <summary>
        /// 事件发生时间
        /// </summary>
        public DateTime Timestamp { get; }
    }
}
