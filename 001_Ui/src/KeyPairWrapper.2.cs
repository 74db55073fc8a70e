using Org.BouncyCastle.Crypto;

/// <summary>
/// Wraps one BouncyCastle key pair; the private key leaves only through KeyProtector's
/// password-based encryption.
/// </summary>
internal sealed class KeyPairWrapper
{
    private readonly AsymmetricCipherKeyPair keyPair;

    internal KeyPairWrapper(AsymmetricCipherKeyPair keyPair)
    {
        this.keyPair = keyPair;
    }

    public string EncryptPrivateKey(string password)
    {
        // The result is protected text, never the raw private key.
        return KeyProtector.EncryptPrivateKey(keyPair.Private, password);
    }

    public string ExportPublicKey()
    {
        return KeyProtector.ExportPublicKey(keyPair.Public);
    }
}
