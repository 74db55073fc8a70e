namespace NtpSecureSync.Models
{
    /// <summary>
    /// NTP协议版本
    /// </summary>
    public enum NtpVersion
    {
        /// <summary>
        /// NTP版本3
        /// </summary>
        Version3 = 3,

        /// <summary>
        /// NTP版本4
        /// </summary>
        Version4 = 4
    }
}
