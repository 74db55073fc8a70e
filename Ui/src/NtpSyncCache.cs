/*
 * Keeps the last network-time reading in an encrypted, hidden file and later estimates the current
 * time from it. SaveNtpSync calls LoadEstimatedTime first, so a reading that is behind the current
 * estimate is not stored. Each write records the local clock at sync time and a SHA-256 hash of
 * the fields, then encrypts the record with AES under a key hashed from a label. LoadEstimatedTime
 * decrypts the file, checks the hash and the record's age, and advances the stored time by the
 * local time that has passed since the sync.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Serilog;

public sealed class NtpSyncCache
{
	/// <summary>
	/// The Hash is computed over the other three fields serialized as an anonymous object, not over
	/// this record itself.
	/// </summary>
	private sealed class SyncRecord
	{
		private DateTimeOffset _lastNtpTime;

		private DateTimeOffset _localTimeAtSync;

		private double _networkDelayMs;

		private string _hash;

		public DateTimeOffset LastNtpTime
		{
			get
			{
				return _lastNtpTime;
			}
			set
			{
				_lastNtpTime = value;
			}
		}

		public DateTimeOffset LocalTimeAtSync
		{
			get
			{
				return _localTimeAtSync;
			}
			set
			{
				_localTimeAtSync = value;
			}
		}

		public double NetworkDelayMs
		{
			get
			{
				return _networkDelayMs;
			}
			set
			{
				_networkDelayMs = value;
			}
		}

		public string Hash
		{
			get
			{
				return _hash;
			}
			set
			{
				_hash = value;
			}
		}
	}

	private static readonly string _fileName = StringResources.GetString(-1988409410);

	internal static readonly string _filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringResources.GetString(-1988409452), _fileName);

	public static void SaveNtpSync(DateTimeOffset ntpTime, double networkDelayMs)
	{
		try
		{
			DateTimeOffset? dateTimeOffset = LoadEstimatedTime();
			// A reading five or more seconds behind the estimate is dropped. If the estimate is
			// 12:00:10, a reading of 12:00:05 is skipped and 12:00:06 is saved.
			if (dateTimeOffset.HasValue && ntpTime <= dateTimeOffset.Value.AddSeconds(-5.0))
			{
				return;
			}
			SyncRecord record = new SyncRecord
			{
				LastNtpTime = ntpTime,
				LocalTimeAtSync = DateTimeOffset.UtcNow,
				NetworkDelayMs = networkDelayMs
			};
			// Hash is still unset here. LoadEstimatedTime rebuilds this same shape, so both sides
			// must keep the same properties in the same order or every load fails the check.
			string jsonData = JsonSerializer.Serialize(new
			{
				LastNtpTime = record.LastNtpTime,
				LocalTimeAtSync = record.LocalTimeAtSync,
				NetworkDelayMs = record.NetworkDelayMs
			});
			record.Hash = ComputeRecordHash(jsonData);
			string directoryName = Path.GetDirectoryName(_filePath);
			if (!Directory.Exists(directoryName))
			{
				Directory.CreateDirectory(directoryName);
			}
			if (File.Exists(_filePath))
			{
				// The file's attributes are reset to Normal so that File.WriteAllText can
				// overwrite a file marked Hidden, which it refuses on Windows.
				File.SetAttributes(_filePath, FileAttributes.Normal);
			}
			byte[] key = CryptoHelper.ComputeSha256(StringTable2.GetFifthLabel());
			string encrypted = CryptoHelper.EncryptAes(JsonSerializer.Serialize(record), key);
			File.WriteAllText(_filePath, encrypted);
			File.SetAttributes(_filePath, FileAttributes.Hidden | FileAttributes.System);
			Log.Information($"{StringResources.GetString(-1988409470)}{ntpTime}");
		}
		catch (Exception exception)
		{
			Log.Error(exception, StringResources.GetString(-1988409503));
		}
	}

	public static DateTimeOffset? LoadEstimatedTime()
	{
		try
		{
			if (!File.Exists(_filePath))
			{
				return null;
			}
			FileAttributes attributes = File.GetAttributes(_filePath);
			// Missing Hidden or System flags are only logged, and the load still goes ahead.
			if ((attributes & FileAttributes.Hidden) != FileAttributes.Hidden || (attributes & FileAttributes.System) != FileAttributes.System)
			{
				Serilog.Log.Warning(StringResources.GetString(-1988409516));
			}
			byte[] key = CryptoHelper.ComputeSha256(StringTable2.GetFifthLabel());
			SyncRecord record = JsonSerializer.Deserialize<SyncRecord>(CryptoHelper.DecryptAes(File.ReadAllText(_filePath), key));
			string arg = JsonSerializer.Serialize(new
			{
				LastNtpTime = record.LastNtpTime,
				LocalTimeAtSync = record.LocalTimeAtSync,
				NetworkDelayMs = record.NetworkDelayMs
			});
			if (record.Hash != ComputeRecordHash(arg))
			{
				Log.Warning(StringResources.GetString(-1988409545));
				return null;
			}
			TimeSpan timeSpan = DateTimeOffset.UtcNow - record.LocalTimeAtSync;
			// Records whose local sync time is more than 168 hours old are rejected.
			if (timeSpan.TotalHours > 168.0)
			{
				Log.Warning(StringResources.GetString(-1988409580));
				return null;
			}
			// If the stored time is 10:00 and the sync was at 09:58 local time, a current local
			// time of 11:58 gives 12:00.
			return record.LastNtpTime + timeSpan;
		}
		catch (Exception exception)
		{
			Log.Error(exception, StringResources.GetString(-1988411151));
			return null;
		}
	}

	/// <summary>
	/// Returns the SHA-256 of the UTF-8 bytes as a 44-character Base64 string.
	/// </summary>
	private static string ComputeRecordHash(string data)
	{
		using SHA256 sHA = SHA256.Create();
		byte[] bytes = Encoding.UTF8.GetBytes(data);
		byte[] inArray = sHA.ComputeHash(bytes);
		return Convert.ToBase64String(inArray);
	}
}
