/*
 * Turns a bool into display text by choosing one of two resource keys. It then returns the entry
 * from the first application merged dictionary that holds that key. It falls back to a built-in
 * string when no dictionary has the key or the entry is not a string. Input that is not a bool,
 * including null, gets the false-side fallback with no lookup. ConvertBack always throws, so
 * bindings must be one-way.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Ui;

public sealed class BoolToTextConverter : IValueConverter
{
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool val)
        {
            string resourceKey = val ? StringResources.GetString(-1988397279) : StringResources.GetString(-1988397237);
            // Dictionaries are searched in MergedDictionaries order, so an earlier dictionary's
            // entry wins over a later one with the same key.
            foreach (var dictionary in Application.Current.Resources.MergedDictionaries)
            {
                if (dictionary.Contains(resourceKey))
                    return dictionary[resourceKey] as string ?? (val ? StringResources.GetString(-1988397310) : StringResources.GetString(-1988397290));
            }

            if (val)
                return StringResources.GetString(-1988397310);

            return StringResources.GetString(-1988397290);
        }

        return StringResources.GetString(-1988397290);
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
