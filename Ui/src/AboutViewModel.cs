/*
 * Builds a version label for the running assembly and exposes it as an observable property, so
 * bound views update when LoadVersionInfo runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

public sealed partial class AboutViewModel : ObservableObject
{
    [ObservableProperty]
    [NotNull]
    private string? _versionInfo;
    
    public void LoadVersionInfo()
    {
        var assembly = Assembly.GetExecutingAssembly();
        string? version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? 
                         assembly.GetName().Version?.ToString();
                         
        // Extract just the version number if it contains git hash
        if (version?.Contains("+") == true)
        {
            version = version.Split('+')[0];
        }
        
        // If neither attribute yields a version, version is null and the label is just "v".
        VersionInfo = "v" + version;
    }
}
