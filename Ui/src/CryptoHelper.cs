using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES-CBC with a random IV; the IV is kept in front of the cipher text and both are stored as
/// Base64.
/// </summary>
internal static class CryptoHelper
{
    public static byte[] ComputeSha256(string text) => SHA256.HashData(Encoding.UTF8.GetBytes(text));

    public static string EncryptAes(string plainText, byte[] key)
    {
        using var aes = Aes.Create();
        aes.Key = key;
        aes.GenerateIV();
        byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
        return Convert.ToBase64String([.. aes.IV, .. cipher]);
    }

    public static string DecryptAes(string cipherText, byte[] key)
    {
        byte[] data = Convert.FromBase64String(cipherText);
        using var aes = Aes.Create();
        aes.Key = key;
        return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
    }
}
