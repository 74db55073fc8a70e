// Stand-in for the obfuscator's virtual machine, which runs code hidden in an embedded resource
// that is not part of this project. Nothing hidden is run: Load does nothing and Invoke answers
// with the key it was called with.
using System.IO;

internal static class EmbeddedResources
{
    private static readonly ChannelHost Host = new();

    public static Stream GetResourceStream() => new MemoryStream();

    public static ChannelHost GetChannelHost() => Host;
}

internal sealed class ChannelHost
{
    public void Load(Stream stream, string key, object[]? arguments)
    {
    }

    public object? Invoke(Stream stream, string key, object[]? arguments) => key;
}
