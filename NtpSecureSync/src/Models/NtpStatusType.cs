namespace NtpSecureSync.Models
{
    /// <summary>
    /// NTP状态类型
    /// </summary>
    public enum NtpStatusType
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success,

        /// <summary>
        /// 错误
        /// </summary>
        Error
    }
}
