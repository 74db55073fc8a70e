/*
 * Applies network probe results to the view model's bindable status properties and raises
 * escalating alerts on repeated failures. Results arrive from a status-change event, from a
 * timer-driven check or from an on-demand probe, and each path marshals its updates onto the UI
 * dispatcher. The shared networkWarningShown flag lets the three-failure warning appear once per
 * outage, and a success clears it. The timer tick restarts the timer itself after every check.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using App.Ui;
using CommunityToolkit.Mvvm.ComponentModel;
using Serilog;

public sealed partial class NetworkMonitorViewModel : ObservableRecipient
{
    /// <summary>
    /// Takes its result from the event rather than probing, but applies the same update-and-alert
    /// rules as CheckNetworkAsync.
    /// </summary>
    private async void OnNetworkStatusChanged(object sender, PageLoader.LoadResult args)
    {
        await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // All status properties are copied before the availability test, so bound views
                // reflect every result, including successful ones; null message or host strings
                // become empty.
                IsNetworkAvailable = args.IsAvailable();
                NetworkStatusMessage = args.GetStatusMessage() ?? string.Empty;
                NetworkResponseTime = args.GetResponseTime();
                ConnectedHost = args.GetConnectedHost() ?? string.Empty;
                ConsecutiveNetworkFailures = args.GetConsecutiveFailures();
                NetworkFirstFailureTime = args.GetFirstFailureTime();
                if (args.IsAvailable())
                {
                    // Clearing the flag on success lets the next outage raise its warning again.
                    networkWarningShown = false;
                    return;
                }
                // Measured from the first failure reported by the result; shown in minutes for the
                // warning and in hours for the error.
                TimeSpan duration = DateTime.Now - args.GetFirstFailureTime();
                // The warning goes out once, at the first result with three or more failures while
                // the flag is clear; the result for the fourth failure then skips both branches
                // because the flag is set and the count is below eight.
                if (args.GetConsecutiveFailures() >= 3 && !networkWarningShown)
                {
                    networkWarningShown = true;
                    MessageBox.Show(StringResources.GetString(-1988405556) + StringResources.GetString(-1988405719) + $"{duration.TotalMinutes:F1}" + StringResources.GetString(-1988405753), StringResources.GetString(-1988405260), MessageBoxButton.OK, MessageBoxImage.Warning);
                    Log.Warning(StringResources.GetString(-1988405273) + $"{args.GetConsecutiveFailures()}{StringResources.GetString(-1988405324)}{args.GetFirstFailureTime()}");
                }
                else if (args.GetConsecutiveFailures() >= 8)
                {
                    MessageBox.Show(StringResources.GetString(-1988405329) + StringResources.GetString(-1988405719) + $"{duration.TotalHours:F1}" + StringResources.GetString(-1988407134), StringResources.GetString(-1988407121), MessageBoxButton.OK, MessageBoxImage.Error);
                    Log.Error(StringResources.GetString(-1988407160) + $"{args.GetConsecutiveFailures()}{StringResources.GetString(-1988405324)}{args.GetFirstFailureTime()}");
                }
            }
        );
    }

    /// <summary>
    /// Probes over HTTP only, records the result summary in DisconnectMessage, then shows the
    /// monitor's own summary with an information or warning icon depending on availability.
    /// </summary>
    private async Task ProbeAndNotifyAsync()
    {
        try
        {
            PageLoader.LoadResult result = await networkMonitor.CheckNetworkAsync(checkDns: false, checkHttp: true);
            await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    DisconnectMessage = StringResources.GetString(-1988405202) + result.GetStatusSummary() + StringResources.GetString(-1988405141);
                }
            );
            MessageBox.Show(networkMonitor.GetStatusSummary(), StringResources.GetString(-1988406455), MessageBoxButton.OK, result.IsAvailable() ? MessageBoxImage.Information : MessageBoxImage.Warning);
        }
        catch (Exception ex)
        {
            Log.Error(ex, StringResources.GetString(-1988406468));
            MessageBox.Show(StringResources.GetString(-1988406503) + ex.Message, StringResources.GetString(-1988406757), MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Exceptions from the check are logged and swallowed here, since this handler returns void.
    /// </summary>
    private async void OnRefreshTimerTick(object sender, EventArgs e)
    {
        try
        {
            await CheckNetworkAsync();
            // A license status other than Valid only adds a warning log entry; the check itself
            // has already run.
            if (ActivationViewModel.LicenseStatus != LicenseStatus.Valid)
            {
                Log.Warning($"{StringResources.GetString(-1988406324)}{DateTime.Now.ToString(StringResources.GetString(-1988406383))}");
            }
            Log.Information($"{StringResources.GetString(-1988406389)}{DateTime.Now.ToString(StringResources.GetString(-1988406383))}");
        }
        catch (Exception ex)
        {
            Log.Error(ex, StringResources.GetString(-1988406424));
        }
        finally
        {
            // Runs whether the check succeeded or threw, so the timer always restarts; the
            // interval is fetched again on every tick, so a new value from GetRefreshInterval
            // takes effect from the next tick.
            refreshTimer.Interval = GetRefreshInterval();
            refreshTimer.Start();
        }
    }

    private async Task CheckNetworkAsync()
    {
        // While the monitor is paused nothing is probed and no property or flag changes.
        if (!networkMonitor.IsPaused)
        {
            PageLoader.LoadResult result = await networkMonitor.CheckNetworkAsync(checkDns: false, checkHttp: true);
            await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    IsNetworkAvailable = result.IsAvailable();
                    NetworkStatusMessage = result.GetStatusMessage() ?? string.Empty;
                    NetworkResponseTime = result.GetResponseTime();
                    ConnectedHost = result.GetConnectedHost() ?? string.Empty;
                    ConsecutiveNetworkFailures = result.GetConsecutiveFailures();
                    NetworkFirstFailureTime = result.GetFirstFailureTime();

                    if (result.IsAvailable())
                    {
                        networkWarningShown = false;
                        return;
                    }

                    var duration = DateTime.Now - result.GetFirstFailureTime();

                    if (result.GetConsecutiveFailures() >= 3 && !networkWarningShown)
                    {
                        networkWarningShown = true;
                        // The minutes value is formatted with a resource format string here,
                        // rather than the fixed one decimal used in OnNetworkStatusChanged.
                        var warningMessage = StringResources.GetString(-1988405556) +
                                             StringResources.GetString(-1988405719) + duration.TotalMinutes.ToString(StringResources.GetString(-1988405730)) + StringResources.GetString(-1988405753);

                        MessageBox.Show(warningMessage,
                            StringResources.GetString(-1988405260),
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);

                        Log.Warning(StringResources.GetString(-1988405273) +
                            $"{result.GetConsecutiveFailures()}{StringResources.GetString(-1988405324)}{result.GetFirstFailureTime()}");
                    }
                    else if (result.GetConsecutiveFailures() >= 8)
                    {
                        var errorMessage = StringResources.GetString(-1988405329) +
                                           StringResources.GetString(-1988405719) + duration.TotalHours.ToString(StringResources.GetString(-1988409829)) + StringResources.GetString(-1988407134);

                        MessageBox.Show(errorMessage,
                            StringResources.GetString(-1988407121),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);

                        Log.Error(StringResources.GetString(-1988407160) +
                            $"{result.GetConsecutiveFailures()}{StringResources.GetString(-1988405324)}{result.GetFirstFailureTime()}");
                    }
                }
            );
        }
    }
}
