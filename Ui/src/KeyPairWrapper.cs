/*
 * Holds one BouncyCastle key pair and passes its private or public half to KeyCodec, whose string
 * result each method returns unchanged.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.OpenSsl;

internal sealed partial class KeyPairWrapper
{
    private readonly AsymmetricCipherKeyPair _keyPair;

    internal KeyPairWrapper(AsymmetricCipherKeyPair keyPair)
    {
        _keyPair = keyPair;
    }

    /// <summary>
    /// The parameters argument goes straight to KeyCodec without checks.
    /// </summary>
    public string GetPrivateKeyXml(string parameters)
    {
        return KeyCodec.GetPrivateKeyXml(_keyPair.Private, parameters);
    }

    public string GetPublicKeyXml()
    {
        return KeyCodec.GetPublicKeyXml(_keyPair.Public);
    }
}
