using System;
using System.Threading.Tasks;
using NtpSecureSync.Models;

namespace NtpSecureSync.Interfaces
{
    /// <summary>
    /// NTP客户端接口
    /// </summary>
    public interface INtpClient
    {
        /// <summary>
        /// 获取标准网络时间
        /// </summary>
        /// <returns>UTC时间</returns>
        Task<DateTime> GetNetworkTimeAsync();

        /// <summary>
        /// 从指定NTP服务器获取网络时间
        /// </summary>
        /// <param name="ntpServer">NTP服务器地址</param>
        /// <returns>UTC时间</returns>
        Task<DateTime> GetNetworkTimeAsync(string ntpServer);

        /// <summary>
        /// 从多个NTP服务器获取网络时间，返回第一个成功的结果
        /// </summary>
        /// <param name="ntpServers">NTP服务器地址列表</param>
        /// <returns>UTC时间</returns>
        Task<DateTime> GetNetworkTimeAsync(string[] ntpServers);

        /// <summary>
        /// 获取详细的NTP时间信息
        /// </summary>
        /// <param name="ntpServer">NTP服务器地址</param>
        /// <returns>NTP时间详细信息</returns>
        Task<NtpTimeInfo> GetDetailedTimeAsync(string ntpServer);

        /// <summary>
        /// 获取当前配置
        /// </summary>
        NtpClientOptions Options { get; }

        /// <summary>
        /// 更新配置
        /// </summary>
        void UpdateOptions(NtpClientOptions options);
    }
}
