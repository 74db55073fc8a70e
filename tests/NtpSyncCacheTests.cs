/*
 * Tests the NtpSyncCache file: a saved trusted time loads back advanced by the time since saving,
 * the file is not plain JSON, a save more than five seconds behind the current estimate is
 * dropped, and a record edited and re-encrypted with the same key loads as null. The constructor
 * deletes the file, so each test starts without a cache.
 */
using System.Text.Json;
using System.Text.Json.Nodes;

public sealed class NtpSyncCacheTests
{
    public NtpSyncCacheTests() => ClearCache();

    internal static void ClearCache()
    {
        if (File.Exists(NtpSyncCache._filePath))
            File.Delete(NtpSyncCache._filePath);
    }

    [Fact]
    public async Task ASavedTimeLoadsBackMovedOnByTheElapsedTime()
    {
        var trusted = DateTimeOffset.UtcNow.AddHours(-1);
        NtpSyncCache.SaveNtpSync(trusted, 12);
        await Task.Delay(500);

        var estimate = NtpSyncCache.LoadEstimatedTime();
        // About 500 ms passed, so the estimate should be trusted plus about half a second; 400 to
        // 3000 ms allows for timer slack.
        Assert.InRange((estimate!.Value - trusted).TotalMilliseconds, 400, 3000);
        Assert.ThrowsAny<JsonException>(() => JsonDocument.Parse(File.ReadAllText(NtpSyncCache._filePath)));
    }

    [Fact]
    public void ATimeMoreThanFiveSecondsBehindTheEstimateIsNotSaved()
    {
        var trusted = DateTimeOffset.UtcNow;
        NtpSyncCache.SaveNtpSync(trusted, 0);
        // Ten seconds behind the first save, so this save is ignored and the estimate still
        // follows the first.
        NtpSyncCache.SaveNtpSync(trusted.AddSeconds(-10), 0);

        Assert.InRange((NtpSyncCache.LoadEstimatedTime()!.Value - trusted).TotalSeconds, 0, 3);
    }

    [Fact]
    public void AnAlteredRecordLoadsAsNull()
    {
        NtpSyncCache.SaveNtpSync(DateTimeOffset.UtcNow, 0);
        var key = CryptoHelper.ComputeSha256(StringTable2.GetFifthLabel());
        var record = JsonNode.Parse(CryptoHelper.DecryptAes(File.ReadAllText(NtpSyncCache._filePath), key))!;
        record["LastNtpTime"] = DateTimeOffset.UtcNow.AddDays(1);
        File.WriteAllText(NtpSyncCache._filePath, CryptoHelper.EncryptAes(record.ToJsonString(), key));

        Assert.Null(NtpSyncCache.LoadEstimatedTime());
    }
}
