/*
 * Reads the executing assembly's version once, caches its text in a static field and returns that
 * cached string afterward.
 */
using System.Reflection;

internal sealed class AppVersion
{
    private static string? version;
    public static string Version
    {
        get
        {
            if (version is null)
            {
                version = Assembly.GetExecutingAssembly().GetName().Version!.ToString();
                version ??= string.Empty;
            }
            return version;
        }
    }
}
