using System;

using System.IO;

using System.Text.Json;

using System.Collections.ObjectModel;

using Serilog;



internal static class ObsConfig
{
    /// <summary>
    /// Set once when the type initializes, so a later change to the roaming folder is not picked
    /// up.
    /// </summary>
    private static string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    private static string configDirectory = Path.Combine(appDataPath, StringResources.GetString(-1988398327));

    /// <summary>
    /// Returns an empty string, never null, for a null or empty folder or when neither candidate
    /// exists. Callers test for empty.
    /// </summary>
    public static string FindObsExecutable(string obsFolder)
    {
        if (string.IsNullOrEmpty(obsFolder))
        {
            return string.Empty;
        }

        string path1 = Path.Combine(obsFolder, StringResources.GetString(-1988395783), StringResources.GetString(-1988395805), StringResources.GetString(-1988395793));
        if (File.Exists(path1))
        {
            return path1;
        }

        // Checked only when the first path is missing, so the first location wins if both exist.
        string path2 = Path.Combine(obsFolder, StringResources.GetString(-1988395783), StringResources.GetString(-1988395809), StringResources.GetString(-1988395829));
        if (File.Exists(path2))
        {
            return path2;
        }

        return string.Empty;
    }

    public static string GetConfigFilePath()
    {
        return Path.Combine(configDirectory, StringResources.GetString(-1988395845));
    }

    /// <summary>
    /// Creates the file only when it is absent and never overwrites a saved list. Any I/O or
    /// serialization error is logged and swallowed, so startup continues without a file.
    /// </summary>
    public static void EnsureConfigFile(ObservableCollection<ObsInfo> instances)
    {
        try
        {
            if (!Directory.Exists(configDirectory))
            {
                Directory.CreateDirectory(configDirectory);
            }
            if (!File.Exists(GetConfigFilePath()))
            {
                SaveConfig(GetConfigFilePath(), instances);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, StringResources.GetString(-1988395857));
        }
    }

    /// <summary>
    /// Adds the saved copies to instances, creating an empty list file first when there is none. A
    /// broken file is logged and leaves instances as it was.
    /// </summary>
    public static void LoadObsInfos(ObservableCollection<ObsInfo> instances)
    {
        EnsureConfigFile(instances);
        try
        {
            var saved = JsonSerializer.Deserialize<ObsInfo[]>(File.ReadAllText(GetConfigFilePath()));
            foreach (var obsInfo in saved ?? [])
            {
                instances.Add(obsInfo);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Could not load the saved copies from {Path}", GetConfigFilePath());
        }
    }

    /// <summary>
    /// Overwrites filePath as a whole. Unlike EnsureConfigFile, exceptions reach the caller.
    /// </summary>
    public static void SaveConfig(string filePath, ObservableCollection<ObsInfo> instances)
    {
        JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true };
        string json = JsonSerializer.Serialize(instances, options);
        File.WriteAllText(filePath, json);
    }
}
