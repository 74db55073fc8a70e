using Org.BouncyCastle.Crypto;

/// <summary>
/// The other part of the wrapper: KeyProtector exports the public key and the private key, the
/// latter only under its password-based encryption.
/// </summary>
internal sealed partial class KeyPairWrapper
{
    public string EncryptPrivateKey(string password)
    {
        // The result is protected text, never the raw private key.
        return KeyProtector.EncryptPrivateKey(_keyPair.Private, password);
    }

    public string ExportPublicKey()
    {
        return KeyProtector.ExportPublicKey(_keyPair.Public);
    }
}
