/*
 * Tests ObsConfig: FindObsExecutable checks two candidate paths under a root and returns the first
 * that exists, or an empty string; EnsureConfigFile writes a collection only when no config file
 * exists yet; LoadObsInfos reads the file back into a collection, and SaveConfig replaces its
 * contents.
 */
using System.Collections.ObjectModel;
using System.Text.Json;

public sealed class ObsConfigTests
{
    /// <summary>
    /// Path is root, a fixed folder, a variant folder and a file name, each taken from resource
    /// strings.
    /// </summary>
    private static string Executable(string root, int folderId, int fileId) =>
        Path.Combine(root, StringResources.GetString(-1988395783), StringResources.GetString(folderId), StringResources.GetString(fileId));

    private static void Touch(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, "");
    }

    [Fact]
    public void FindObsExecutablePrefersTheFirstLocation()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        // An empty root, a root with no executable and a missing directory all give an empty
        // string.
        Assert.Equal("", ObsConfig.FindObsExecutable(root));
        Assert.Equal("", ObsConfig.FindObsExecutable(""));
        Assert.Equal("", ObsConfig.FindObsExecutable(Path.Combine(root, "missing")));

        var second = Executable(root, -1988395809, -1988395829);
        Touch(second);
        Assert.Equal(second, ObsConfig.FindObsExecutable(root));

        var first = Executable(root, -1988395805, -1988395793);
        Touch(first);
        // Once both exist the first location wins, even though the second was created earlier.
        Assert.Equal(first, ObsConfig.FindObsExecutable(root));
    }

    [Fact]
    public void SavedCopiesLoadBackAndAreNeverOverwrittenByEnsure()
    {
        if (File.Exists(ObsConfig.GetConfigFilePath()))
            File.Delete(ObsConfig.GetConfigFilePath());
        var saved = new ObservableCollection<ObsInfo>
        {
            new() { Id = 1, ObsName = "one", ObsPath = "/copies/1/app", ParentObsRootPath = "/root", Pid = 7, IsRunning = true },
            new() { Id = 2, ObsName = "two", ObsVersion = "30.1", ObsRootPath = "/copies/2" }
        };
        ObsConfig.EnsureConfigFile(saved);
        // The second call, with an empty collection, must leave the file written by the first call
        // untouched.
        ObsConfig.EnsureConfigFile([]);

        var loaded = new ObservableCollection<ObsInfo>();
        ObsConfig.LoadObsInfos(loaded);
        // Comparing serialized JSON checks that every property, including Pid and IsRunning,
        // survives the round trip.
        Assert.Equal(JsonSerializer.Serialize(saved), JsonSerializer.Serialize(loaded));

        ObsConfig.SaveConfig(ObsConfig.GetConfigFilePath(), [saved[1]]);
        loaded.Clear();
        ObsConfig.LoadObsInfos(loaded);
        Assert.Equal("two", Assert.Single(loaded).ObsName);
    }
}
