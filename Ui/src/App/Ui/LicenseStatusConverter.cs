using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Ui;

/// <summary>
/// Turns a LicenseStatus into localized text; every state, including unknown values, resolves to
/// some string, and a binding never gets null.
/// </summary>
public sealed class LicenseStatusConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is LicenseStatus validationResult)
        {
            // Unlisted enum values share the default key, so a new state shows the generic text
            // until it gets its own entry.
            var resourceKey = validationResult switch
            {
                LicenseStatus.Valid => StringResources.GetString(-1988398856),
                LicenseStatus.Expired => StringResources.GetString(-1988398868),
                LicenseStatus.InvalidSignature => StringResources.GetString(-1988398910),
                LicenseStatus.HardwareMismatch => StringResources.GetString(-1988398943),
                LicenseStatus.NotActivated => StringResources.GetString(-1988398976),
                LicenseStatus.FilesInconsistent => StringResources.GetString(-1988398981),
                LicenseStatus.Invalid => StringResources.GetString(-1988399013),
                LicenseStatus.Error => StringResources.GetString(-1988399055),
                _ => StringResources.GetString(-1988399067),
            };

            foreach (var dictionary in Application.Current.Resources.MergedDictionaries)
            {
                if (dictionary.Contains(resourceKey))
                    return dictionary[resourceKey] as string ?? resourceKey;
            }

            // With no dictionary holding the key, the key itself is returned and shown as the
            // text.
            return resourceKey;
        }

        // Non-LicenseStatus input, including null, looks up the default key but falls back to a
        // different built-in string than the enum path does.
        foreach (var dictionary in Application.Current.Resources.MergedDictionaries)
        {
            if (dictionary.Contains(StringResources.GetString(-1988399067)))
                return dictionary[StringResources.GetString(-1988399067)] as string ?? StringResources.GetString(-1988399077);
        }

        return StringResources.GetString(-1988399077);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
