// Stand-in for the obfuscator's string decryption, whose data is not part of this project. It
// decodes nothing: every id comes back as its own invariant text, so -1988398010 reads as
// "-1988398010".
using System.Globalization;

internal static class StringResources
{
    public static string GetString(int id) => id.ToString(CultureInfo.InvariantCulture);
}
