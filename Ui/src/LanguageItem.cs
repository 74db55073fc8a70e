/*
 * Pairs a culture name with a readable label for a language picker and raises PropertyChanged when
 * either one changes. The label comes from a fixed table of known names, then from the culture's
 * native name in CultureInfo, and otherwise is an empty string. ToString returns the label, so
 * lists with no item template show it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

public sealed class LanguageItem : INotifyPropertyChanged
{
    private string _displayName = string.Empty;
    private string _cultureName = string.Empty;

    public LanguageItem(string cultureName)
    {
        ArgumentNullException.ThrowIfNull(cultureName);

        CultureName = cultureName;
        DisplayName = GetDisplayName(cultureName);
    }

    public string DisplayName
    {
        get => _displayName;
        set
        {
            // Assigning an equal value raises no event, and null is stored as an empty string.
            if (_displayName != value)
            {
                _displayName = value ?? string.Empty;
                RaisePropertyChanged(nameof(DisplayName));
            }
        }
    }

    public string CultureName
    {
        get => _cultureName;
        set
        {
            if (_cultureName != value)
            {
                _cultureName = value ?? string.Empty;
                RaisePropertyChanged(nameof(CultureName));
            }
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private static readonly Dictionary<string, string> KnownLanguageDisplayNames = new()
    {
         ["de"] = "Deutsche",
         ["en"] = "English",
         ["fr"] = "Français",
         ["es"] = "Español",
         ["tr"] = "Türk",
         ["zh-Hans"] = "简体中文" 
    };

    private static string GetDisplayName(string cultureName)
    {
        ArgumentNullException.ThrowIfNull(cultureName);

        // The lookup uses the dictionary's default case-sensitive comparer, so "DE" or "de-DE"
        // miss the table and go on to CultureInfo.
        if (KnownLanguageDisplayNames.TryGetValue(cultureName, out var displayName))
        {
            return displayName ?? string.Empty; 
        }

        try
        {
            // A name CultureInfo rejects throws, and the catch turns that into an empty label.
            return new CultureInfo(cultureName).NativeName;
        }
        catch
        {
            return string.Empty; 
        }
    }

    public override string ToString()
    {
        return DisplayName;
    }
}
