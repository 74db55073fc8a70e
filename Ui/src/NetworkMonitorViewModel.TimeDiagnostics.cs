/*
 * Shows the time-sync diagnostics report in an information box; any exception raised while
 * building it is caught and shown instead in an error box.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Serilog;
using System;
using System.Threading.Tasks;
using System.Windows;

public sealed partial class NetworkMonitorViewModel : ObservableRecipient
{
    private async Task ShowTimeSyncDiagnosticsAsync()
    {
        try
        {
            // Awaited inside the try, so a failing diagnostics call lands in the catch instead of
            // escaping the async method.
            var diagnostics = await TimeSync.GetDiagnosticsAsync();
            MessageBox.Show(diagnostics, StringResources.GetString(-1988403974), MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            // The exception message is appended to a fixed prefix.
            MessageBox.Show(StringResources.GetString(-1988404013) + ex.Message, StringResources.GetString(-1988404018), MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
