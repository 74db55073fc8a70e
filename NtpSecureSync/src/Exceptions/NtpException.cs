using System;

namespace NtpSecureSync.Exceptions
{
    /// <summary>
    /// NTP操作异常
    /// </summary>
    public class NtpException : Exception
    {
        /// <summary>
        /// 初始化NTP异常
        /// </summary>
        public NtpException() : base()
        {
        }

        /// <summary>
        /// 使用指定的错误消息初始化NTP异常
        /// </summary>
        public NtpException(string message) : base(message)
        {
        }

        /// <summary>
        /// 使用指定的错误消息和内部异常初始化NTP异常
        /// </summary>
        public NtpException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
