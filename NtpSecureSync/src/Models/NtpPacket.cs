/*
 * Holds one 48-byte NTP header and reads or writes its fields in place: byte 0 packs leap
 * indicator, version and mode, bytes 1 to 3 hold stratum, poll interval and precision, and bytes
 * 40 to 47 hold the transmit timestamp. CreateClientRequest builds an outgoing packet whose
 * RawData is sent unchanged, and FromServerResponse copies a received buffer so
 * GetTransmitTimestamp can decode it. The delay and offset helpers work only on their four
 * timestamp arguments, not on the packet's bytes.
 */
using System;

namespace NtpSecureSync.Models
{
    /// <summary>
    /// NTP包结构
    /// 根据RFC 5905定义的NTP v4数据包格式实现
    /// </summary>
    public class NtpPacket
    {
        /// <summary>
        /// NTP数据包的原始字节数组
        /// </summary>
        private byte[] _rawData = new byte[48];

        /// <summary>
        /// 定义NTP纪元（1900年1月1日）
        /// </summary>
        private static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 定义Unix纪元（1970年1月1日）
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 从NTP纪元到Unix纪元的秒数差
        /// </summary>
        private static readonly double NtpToUnixSeconds = (UnixEpoch - NtpEpoch).TotalSeconds;

        /// <summary>
        /// 获取或设置闰秒指示器
        /// </summary>
        public byte LeapIndicator
        {
            // The leap indicator is the top two bits of byte 0; the setter keeps the low six bits
            // (mask 0x3F) and writes only the two lowest bits of the value.
            get => (byte)((_rawData[0] >> 6) & 0x03);
            set => _rawData[0] = (byte)((_rawData[0] & 0x3F) | ((value & 0x03) << 6));
        }

        /// <summary>
        /// 获取或设置版本号
        /// </summary>
        public byte VersionNumber
        {
            // The version number sits in bits 3 to 5 of byte 0; the setter's mask 0xC7 clears just
            // those three bits before writing.
            get => (byte)((_rawData[0] >> 3) & 0x07);
            set => _rawData[0] = (byte)((_rawData[0] & 0xC7) | ((value & 0x07) << 3));
        }

        /// <summary>
        /// 获取或设置模式
        /// </summary>
        public byte Mode
        {
            // Mode is the low three bits of byte 0, so values above 7 are cut to their low three
            // bits by the setter.
            get => (byte)(_rawData[0] & 0x07);
            set => _rawData[0] = (byte)((_rawData[0] & 0xF8) | (value & 0x07));
        }

        /// <summary>
        /// 获取或设置层级
        /// </summary>
        public byte Stratum
        {
            get => _rawData[1];
            set => _rawData[1] = value;
        }

        /// <summary>
        /// 获取或设置轮询间隔
        /// </summary>
        public byte PollInterval
        {
            get => _rawData[2];
            set => _rawData[2] = value;
        }

        /// <summary>
        /// 获取或设置时钟精度
        /// </summary>
        public byte Precision
        {
            get => _rawData[3];
            set => _rawData[3] = value;
        }

        /// <summary>
        /// 获取原始数据字节数组
        /// </summary>
        public byte[] RawData => _rawData;

        /// <summary>
        /// 创建请求包
        /// </summary>
        public static NtpPacket CreateClientRequest(NtpVersion version)
        {
            // Every other byte stays zero. For Version4 byte 0 becomes (0 << 6) | (4 << 3) | 3 =
            // 0x23.
            var packet = new NtpPacket
            {
                LeapIndicator = 0,
                VersionNumber = (byte)version,
                Mode = 3, // Client
                Stratum = 0,
                PollInterval = 0,
                Precision = 0
            };

            return packet;
        }

        /// <summary>
        /// 从响应数据创建NTP包
        /// </summary>
        public static NtpPacket FromServerResponse(byte[] data)
        {
            // Replies shorter than 48 bytes are refused; longer ones are accepted, and only their
            // first 48 bytes are kept.
            if (data == null || data.Length < 48)
                throw new ArgumentException("无效的NTP响应数据");

            var packet = new NtpPacket();
            // The packet owns a copy, so later changes to the caller's buffer do not reach it.
            Array.Copy(data, packet._rawData, 48);
            return packet;
        }

        /// <summary>
        /// 获取传输时间戳
        /// </summary>
        public DateTime GetTransmitTimestamp()
        {
            try
            {
                // 获取NTP时间戳的秒部分和小数部分
                ulong seconds = GetUInt32BE(40);  // 偏移40-43字节
                // The fraction counts units of 1/2^32 second, so 0x80000000 (2147483648) gives
                // 2147483648 × 1000 / 4294967296 = 500 ms.
                ulong fraction = GetUInt32BE(44); // 偏移44-47字节

                // 转换为Unix时间戳（秒）
                var unixSeconds = (double)seconds - NtpToUnixSeconds;

                // 转换小数部分为毫秒
                var milliseconds = (fraction * 1000.0) / 4294967296.0;

                // 使用DateTimeOffset进行精确转换
                return DateTimeOffset.FromUnixTimeSeconds((long)unixSeconds)
                    .AddMilliseconds(milliseconds).UtcDateTime;
            }
            catch (Exception)
            {
                // Any failure in the conversion yields the machine's own current UTC time instead
                // of a server value, so callers then get a timestamp taken from the local clock.
                return DateTime.UtcNow; // 如果转换失败返回当前时间
            }
        }

        /// <summary>
        /// 计算往返延迟
        /// </summary>
        public TimeSpan GetRoundTripDelay(DateTime t1, DateTime t2, DateTime t3, DateTime t4)
        {
            // The server's hold time (t3 − t2) is taken out of the total elapsed time measured on
            // the client.
            return (t4 - t1) - (t3 - t2);
        }

        /// <summary>
        /// 计算时间偏移
        /// </summary>
        public TimeSpan GetTimeOffset(DateTime t1, DateTime t2, DateTime t3, DateTime t4)
        {
            // Example: t1 = 0 ms, t2 = 1000 ms, t3 = 1010 ms, t4 = 30 ms gives ((1000) + (980)) /
            // 2 = 990 ms, which is how far the server clock is ahead.
            return ((t2 - t1) + (t3 - t4)) / 2;
        }

        /// <summary>
        /// Reads four bytes in network (big-endian) order; bytes 00 00 01 00 give 256.
        /// </summary>
        private uint GetUInt32BE(int offset)
        {
            // The largest valid offset is 44, so the read never runs past the 48-byte buffer.
            if (offset < 0 || offset > _rawData.Length - 4)
                throw new ArgumentOutOfRangeException(nameof(offset));

            // Each byte is widened to int before the shift, so a top byte of 0x80 or more sets the
            // int's sign bit, and the cast to uint turns that back into the intended unsigned
            // value.
            return (uint)(
                (_rawData[offset] << 24) |
                (_rawData[offset + 1] << 16) |
                (_rawData[offset + 2] << 8) |
                _rawData[offset + 3]);
        }
    }
}
