using CommunityToolkit.Mvvm.ComponentModel;
using Serilog;
using System;
using System.Threading.Tasks;
using System.Windows;

public sealed partial class NetworkMonitorViewModel : ObservableRecipient
{
    /// <summary>
    /// Runs one health check and mirrors its result onto the bound status properties. Any exception
    /// from the check or the dispatch is logged, never rethrown, so a failing check leaves the
    /// previous status values in place.
    /// </summary>
    private async Task CheckNetworkAsync()
    {
        try
        {
            // 在UI线程上更新属性
            var result = await networkMonitor.CheckNetworkAsync(true, false);
            // Bound properties raise change notifications, so they are set on the dispatcher
            // thread; the await makes the warning below follow the UI update.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                IsNetworkAvailable = result.IsHealthy;
                // Null text from the check becomes an empty string.
                NetworkStatusMessage = result.StatusMessage ?? string.Empty;
                NetworkResponseTime = result.ResponseTime;
                ConnectedHost = result.ConnectedHost ?? string.Empty;
                ConsecutiveNetworkFailures = result.ConsecutiveFailures;
                NetworkFirstFailureTime = result.FirstFailureTime;
            });
            if (!result.IsHealthy)
            {
                Log.Warning("网络检查失败: {Reason}", result.StatusMessage);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, StringResources.GetString(-1988406289));
        }
    }

    private async Task ShowTimeSyncDiagnosticsAsync()
    {
        try
        {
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
