/*
 * Keeps a light or dark theme flag and stores it as a one-entry JSON dictionary of bool under the
 * application-data folder. It also applies the flag to the MaterialDesign palette and two
 * application brush resources. The constructor loads the saved value. SetDarkTheme applies it,
 * saves it and then raises the change event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Windows;
using MaterialDesignThemes.Wpf;
using Serilog;

public sealed class ThemeManager
{
    /// <summary>
    /// Resolved once from the roaming application-data folder and two resource strings;
    /// LoadSettings creates its directory before any read or write.
    /// </summary>
    private static readonly string SettingsFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringResources.GetString(-1988398327), StringResources.GetString(-1988409233));

    private readonly PaletteHelper _paletteHelper;

    private bool _isDarkTheme;

    private EventHandler<bool> _themeChanged;

    public ThemeManager()
    {
        _paletteHelper = new PaletteHelper();
        LoadSettings();
    }

    public void AddThemeChanged(EventHandler<bool> handler)
    {
        // Retries until CompareExchange sees that no other thread replaced the delegate between
        // the read and the write, so concurrent subscriptions are not lost.
        EventHandler<bool> prev, curr;
        prev = _themeChanged;
        do
        {
            curr = prev;
            EventHandler<bool> value = (EventHandler<bool>)Delegate.Combine(curr, handler);
            prev = System.Threading.Interlocked.CompareExchange<EventHandler<bool>>(ref _themeChanged, value, curr);
        } while (prev != curr);
    }

    public void RemoveThemeChanged(EventHandler<bool> handler)
    {
        // Same compare-and-retry loop as AddThemeChanged, used here for removal.
        EventHandler<bool> prev, curr;
        prev = _themeChanged;
        do
        {
            curr = prev;
            EventHandler<bool> value = (EventHandler<bool>)Delegate.Remove(curr, handler);
            prev = System.Threading.Interlocked.CompareExchange<EventHandler<bool>>(ref _themeChanged, value, curr);
        } while (prev != curr);
    }

    public bool IsDarkTheme()
    {
        return _isDarkTheme;
    }

    public void SetDarkTheme(bool isDark)
    {
        // Setting the current value does nothing: no reapply, no file write, no event.
        if (_isDarkTheme != isDark)
        {
            _isDarkTheme = isDark;
            ApplyTheme(isDark);
            SaveSettings();
            _themeChanged?.Invoke(this, isDark);
        }
    }

    private void LoadSettings()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFilePath));
            if (File.Exists(SettingsFilePath))
            {
                // A null result or a missing key leaves the flag false and applies no theme.
                if (JsonSerializer.Deserialize<Dictionary<string, bool>>(File.ReadAllText(SettingsFilePath)) is { } dictionary && dictionary.TryGetValue(StringResources.GetString(-1988409271), out var value))
                {
                    _isDarkTheme = value;
                    ApplyTheme(value);
                }
            }
            else
            {
                // On first run this writes a file holding false but does not call ApplyTheme.
                _isDarkTheme = false;
                SaveSettings();
            }
        }
        catch (Exception exception)
        {
            // Any failure, such as creating the directory, reading the file or parsing bad JSON,
            // is logged and falls back to light without applying a theme.
            Log.Error(exception, StringResources.GetString(-1988409285));
            _isDarkTheme = false;
        }
    }

    private void SaveSettings()
    {
        try
        {
            string contents = JsonSerializer.Serialize(new Dictionary<string, bool>
            {
                {
                    StringResources.GetString(-1988409271),
                    _isDarkTheme
                }
            });
            File.WriteAllText(SettingsFilePath, contents);
            Log.Information(StringResources.GetString(-1988409320) + (_isDarkTheme ? StringResources.GetString(-1988408838) : StringResources.GetString(-1988409329)));
        }
        catch (Exception exception)
        {
            // Errors are logged and swallowed, so the flag and the applied theme stay changed even
            // when the save fails.
            Log.Error(exception, StringResources.GetString(-1988408859));
        }
    }

    private void ApplyTheme(bool isDark)
    {
        Theme theme = _paletteHelper.GetTheme();
        theme.SetBaseTheme(isDark ? BaseTheme.Dark : BaseTheme.Light);
        _paletteHelper.SetTheme(theme);
        if (isDark)
        {
            // Dark mode copies two existing resources into these keys, while light mode sets fixed
            // pale-blue and near-white brushes.
            Application.Current.Resources[StringResources.GetString(-1988408894)] = Application.Current.Resources[StringResources.GetString(-1988408897)];
            Application.Current.Resources[StringResources.GetString(-1988408959)] = Application.Current.Resources[StringResources.GetString(-1988408964)];
        }
        else
        {
            Application.Current.Resources[StringResources.GetString(-1988408894)] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(230, 243, 253));
            Application.Current.Resources[StringResources.GetString(-1988408959)] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(248, 250, 253));
        }
    }

    public void ToggleDarkTheme()
    {
        SetDarkTheme(!IsDarkTheme());
    }
}
