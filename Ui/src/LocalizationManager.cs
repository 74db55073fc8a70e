/*
 * Keeps one process-wide instance that picks the UI culture on first use, applies it by swapping a
 * localized resource dictionary into the WPF application's merged dictionaries, and stores the
 * choice as a one-key JSON object in a file under the application data folder. On construction it
 * reads the saved name, or detects one from the system and saves it, then applies it.
 * ChangeCulture applies and saves a new name, then asks the user whether to restart; a restart
 * relaunches the executable and exits.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Windows;
using Serilog;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public sealed class LocalizationManager
{
    private static LocalizationManager instance;
    private readonly List<CultureInfo> supportedCultures;
    private LocalizationManager()
    {
        // DetectSystemCulture only ever returns names built from these same resource IDs, so its
        // result is always one of these cultures.
        supportedCultures = new List<CultureInfo>
        {
            new CultureInfo(StringResources.GetString(-1988395912)),
            new CultureInfo(StringResources.GetString(-1988395949)),
            new CultureInfo(StringResources.GetString(-1988395954)),
            new CultureInfo(StringResources.GetString(-1988395992)),
            new CultureInfo(StringResources.GetString(-1988396031)),
            new CultureInfo(StringResources.GetString(-1988395526))
        };
        try
        {
            // Creates the settings folder first, which does nothing when it already exists, so the
            // save inside LoadCulture does not fail for a missing directory.
            Directory.CreateDirectory(Path.GetDirectoryName(settingsFilePath));
            var savedCulture = LoadCulture();
            // ApplyCulture uses Application.Current, so the instance can only be built once a WPF
            // Application exists; a failure is logged and rethrown, leaving instance null so the
            // next GetInstance call tries again.
            ApplyCulture(savedCulture);
            Log.Information(StringResources.GetString(-1988395474) + savedCulture);
        }
        catch (Exception ex)
        {
            Log.Error(ex, StringResources.GetString(-1988395517));
            throw;
        }
    }
    /// <summary>
    /// Static field initializers run before the constructor body, so the path is ready by the time
    /// the constructor uses it.
    /// </summary>
    private static readonly string settingsFilePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        StringResources.GetString(-1988398327),
        StringResources.GetString(-1988395038));
    public static LocalizationManager GetInstance()
    {
        if (instance == null)
        {
            instance = new LocalizationManager();
        }
        return instance;
    }
    public List<CultureInfo> GetSupportedCultures()
    {
        // Returns the list itself, not a copy, so a caller's changes affect DetectSystemCulture's
        // exact-match check.
        return supportedCultures;
    }
    private string LoadCulture()
    {
        try
        {
            // A missing file, a JSON null or a missing key all fall through to detection, whose
            // result is written back so the next start reads it from the file; a stored name is
            // returned without checking it against the supported list.
            if (File.Exists(settingsFilePath))
            {
                var settings = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(settingsFilePath));
                if (settings != null && 
                    settings.TryGetValue(StringResources.GetString(-1988395041), out string cultureName))
                {
                    return cultureName;
                }
            }
            var detectedCulture = DetectSystemCulture();
            SaveCulture(detectedCulture);
            return detectedCulture;
        }
        catch (Exception ex)
        {
            // Unreadable or malformed settings land here and yield the same default as
            // DetectSystemCulture's last fallback, and nothing is saved on this path.
            Log.Error(ex, StringResources.GetString(-1988395058));
            return StringResources.GetString(-1988395954);
        }
    }
    private string DetectSystemCulture()
    {
        string systemCultureName = CultureInfo.CurrentUICulture.Name;
        
        // An exact match with a listed culture's Name wins before any prefix check.
        if (GetSupportedCultures().Any(culture => culture.Name == systemCultureName))
        {
            return systemCultureName;
        }
        
        // Prefix checks run in this order, so a name matching several prefixes takes the first;
        // under this first prefix, three specific names map to one culture and every other name to
        // another.
        if (systemCultureName.StartsWith(StringResources.GetString(-1988395093)))
        {
            if (systemCultureName == StringResources.GetString(-1988395115) || 
                systemCultureName == StringResources.GetString(-1988395949) || 
                systemCultureName == StringResources.GetString(-1988395135))
            {
                return StringResources.GetString(-1988395949);
            }
            return StringResources.GetString(-1988395912);
        }
        if (systemCultureName.StartsWith(StringResources.GetString(-1988395123)))
        {
            return StringResources.GetString(-1988395992);
        }
        if (systemCultureName.StartsWith(StringResources.GetString(-1988395146)))
        {
            return StringResources.GetString(-1988396031);
        }
        if (systemCultureName.StartsWith(StringResources.GetString(-1988395137)))
        {
            return StringResources.GetString(-1988395526);
        }
        // A name matching no prefix gets the same default that LoadCulture falls back to.
        return StringResources.GetString(-1988395954);
    }
    private void ApplyCulture(string cultureName)
    {
        var culture = new CultureInfo(cultureName);
        CultureInfo.CurrentUICulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
        var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
        // Only the first dictionary whose Source contains the marker is removed, so unrelated
        // merged dictionaries stay in place.
        var existingDictionary = mergedDictionaries.FirstOrDefault(d => 
            d.Source != null && d.Source.OriginalString.Contains(StringResources.GetString(-1988395468)));
        if (existingDictionary != null)
        {
            mergedDictionaries.Remove(existingDictionary);
        }
        // The relative URI is prefix, culture name, suffix; ChangeCulture builds the same URI to
        // read its prompt texts.
        var dictionary = new ResourceDictionary
        {
            Source = new Uri(
                StringResources.GetString(-1988395160) + 
                cultureName + 
                StringResources.GetString(-1988395210), 
                UriKind.Relative)
        };
        mergedDictionaries.Add(dictionary);
    }
    public void SaveCulture(string cultureName)
    {
        // Overwrites the whole file with a single-key object; write errors are logged and
        // swallowed, so callers carry on with the culture applied but not stored.
        try
        {
            var settings = new Dictionary<string, string>
            {
                { StringResources.GetString(-1988395041), cultureName }
            };
            var json = JsonSerializer.Serialize(settings);
            File.WriteAllText(settingsFilePath, json);
            Log.Information(StringResources.GetString(-1988395230) + cultureName);
        }
        catch (Exception ex)
        {
            Log.Error(ex, StringResources.GetString(-1988395239));
        }
    }
    public void ChangeCulture(string cultureName)
    {
        try
        {
            // A null or empty name means following the system, through the same detection used on
            // first start.
            if (string.IsNullOrEmpty(cultureName))
            {
                cultureName = DetectSystemCulture();
            }

            // Asking for the culture already in effect does nothing: no save and no prompt.
            if (cultureName == GetCurrentCultureName())
            {
                return;
            }

            Log.Information(StringResources.GetString(-1988396810) + cultureName);

            // Applying before saving keeps the new dictionary live even when the save fails, since
            // SaveCulture swallows its errors.
            ApplyCulture(cultureName);
            SaveCulture(cultureName);

            // A separate dictionary for the new culture is loaded only to read the prompt texts;
            // each lookup falls back to a built-in string when the key is missing or its value is
            // not a string.
            var resources = new ResourceDictionary
            {
                Source = new Uri(
                    StringResources.GetString(-1988395160) + cultureName + StringResources.GetString(-1988395210), 
                    UriKind.Relative)
            };

            var title = resources[StringResources.GetString(-1988396847)] as string ?? StringResources.GetString(-1988396856);
            
            var message = resources[StringResources.GetString(-1988396865)] as string ?? StringResources.GetString(-1988396899);
            
            var question = resources[StringResources.GetString(-1988396977)] as string ?? StringResources.GetString(-1988397040);

            var result = MessageBox.Show(
                message + StringResources.GetString(-1988396585) + question,
                title,
                MessageBoxButton.YesNo,
                MessageBoxImage.Information);

            // Only Yes restarts; No keeps the running process with the new culture already
            // applied.
            if (result == MessageBoxResult.Yes)
            {
                Log.Information(StringResources.GetString(-1988396608));
                RestartApplication();
            }
            else
            {
                Log.Information(StringResources.GetString(-1988396635));
            }
        }
        catch (Exception ex)
        {
            // Errors from applying, loading the dictionary or showing the message box are logged
            // with the requested name and rethrown.
            Log.Error(ex, StringResources.GetString(-1988396672) + cultureName);
            throw;
        }
    }
    private void RestartApplication()
    {
        try
        {
            // The new process starts before this one exits with code 0; if the start throws, Exit
            // is not reached and the error goes up to ChangeCulture, which logs and rethrows it
            // again.
            System.Diagnostics.Process.Start(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            Environment.Exit(0);
        }
        catch (Exception ex)
        {
            Log.Error(ex, StringResources.GetString(-1988396703));
            throw;
        }
    }
    public string GetCurrentCultureName()
    {
        // Reads the CurrentUICulture that ApplyCulture sets, which is what ChangeCulture compares
        // a requested name against.
        return CultureInfo.CurrentUICulture.Name;
    }
}
