/*
 * Creates elliptic-curve key pairs with BouncyCastle, from a caller-seeded random source and key
 * size or, through Create, from an unseeded source at 256 bits. GenerateKeyPair wraps each new
 * pair in a KeyPairWrapper.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Security;

internal sealed class EcKeyPairFactory
{
	private readonly IAsymmetricCipherKeyPairGenerator _generator;

	public EcKeyPairFactory(int keySize, byte[] seed)
	{
		SecureRandom secureRandom = SecureRandom.GetInstance(StringResources.GetString(-1988419309));
		secureRandom.SetSeed(seed);
		KeyGenerationParameters parameters = new KeyGenerationParameters(secureRandom, keySize);
		_generator = new ECKeyPairGenerator();
		// Init must run before GenerateKeyPair, and the generator keeps this random source for
		// every later pair.
		_generator.Init(parameters);
	}

	public KeyPairWrapper GenerateKeyPair()
	{
		return new KeyPairWrapper(_generator.GenerateKeyPair());
	}

	/// <summary>
	/// For Create: 256-bit keys from an unseeded SecureRandom, so each key differs.
	/// </summary>
	private EcKeyPairFactory()
	{
		_generator = new ECKeyPairGenerator();
		_generator.Init(new KeyGenerationParameters(new SecureRandom(), 256));
	}

	public static EcKeyPairFactory Create()
	{
		return new EcKeyPairFactory();
	}
}
