/*
 * Exposes network-status and busy-state values as bindable properties, and the view's actions as
 * commands. Each setter goes through SetProperty, which stores the value and raises change
 * notification only when it differs from the stored one. Each command property builds its command
 * on first read and returns that same instance afterwards. Two event handlers feed values in: one
 * sets User from a loaded context, and the other moves the retry countdown onto the UI thread.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Windows;

public sealed partial class NetworkMonitorViewModel : ObservableRecipient
{
    public bool IsNetworkAvailable
    {
        get => isNetworkAvailable;
        // SetProperty compares the new value with the field by default equality, so setting true
        // twice raises PropertyChanged only once.
        set => SetProperty(ref isNetworkAvailable, value);
    }

    public string NetworkStatusMessage
    {
        get => networkStatusMessage;
        set => SetProperty(ref networkStatusMessage, value);
    }

    public int NetworkResponseTime
    {
        get => networkResponseTime;
        set => SetProperty(ref networkResponseTime, value);
    }

    public string ConnectedHost
    {
        get => connectedHost;
        set => SetProperty(ref connectedHost, value);
    }

    public int ConsecutiveNetworkFailures
    {
        get => consecutiveNetworkFailures;
        set => SetProperty(ref consecutiveNetworkFailures, value);
    }

    public DateTime NetworkFirstFailureTime
    {
        get => networkFirstFailureTime;
        set => SetProperty(ref networkFirstFailureTime, value);
    }

    public int NextRetrySeconds
    {
        get => nextRetrySeconds;
        set => SetProperty(ref nextRetrySeconds, value);
    }

    public bool IsBusy
    {
        get => isBusy;
        set => SetProperty(ref isBusy, value);
    }

    public string BusyMessage
    {
        get => busyMessage;
        set => SetProperty(ref busyMessage, value);
    }

    /// <summary>
    /// These fields cache the lazily built commands below and stay null until their property is
    /// first read.
    /// </summary>
    private AsyncRelayCommand? addObsCommand;
    private RelayCommand<ObsInfo>? startOrStopCommand;
    private RelayCommand? getDeviceIdCommand;
    private RelayCommand<ObsInfo>? removeObsCommand;
    private RelayCommand? openAboutCommand;
    private RelayCommand? showActivationWindowCommand;
    private AsyncRelayCommand? testNtpCacheCommand;
    private AsyncRelayCommand? showNetworkDiagnosticsCommand;

    /// <summary>
    /// ??= assigns only when the field is null, so bindings that read this repeatedly all get one
    /// command object.
    /// </summary>
    public IRelayCommand SetObsRootPathCommand => browseRootPathCommand ??= new RelayCommand(BrowseRootPath);

    public IAsyncRelayCommand AddObsCommand => addObsCommand ??= new AsyncRelayCommand(AddOBSInstanceAsync);

    /// <summary>
    /// The ObsInfo argument is whatever the binding passes as its command parameter.
    /// </summary>
    public IRelayCommand<ObsInfo> StartOrStopCommand => startOrStopCommand ??= new RelayCommand<ObsInfo>(ToggleObsRun);

    public IRelayCommand GetDeviceIdCommand => getDeviceIdCommand ??= new RelayCommand(CopyDeviceId);

    public IRelayCommand<ObsInfo> RemoveObsCommand => removeObsCommand ??= new RelayCommand<ObsInfo>(DeleteObs);

    public IRelayCommand OpenAboutCommand => openAboutCommand ??= new RelayCommand(ShowAboutDialog);

    public IRelayCommand ShowActivationWindowCommand => showActivationWindowCommand ??= new RelayCommand(ShowActivationWindow);

    public IAsyncRelayCommand TestNtpCacheCommand => testNtpCacheCommand ??= new AsyncRelayCommand(ShowTimeSyncDiagnosticsAsync);

    public IAsyncRelayCommand ShowNetworkDiagnosticsCommand => showNetworkDiagnosticsCommand ??= new AsyncRelayCommand(ProbeAndNotifyAsync);

    private void OnUserLoaded(object sender, UserContext context)
    {
        User = context.GetUser();
    }

    private void OnNextRetrySecondsChanged(object sender, int retrySeconds)
    {
        // Invoke runs the assignment synchronously on the application's dispatcher thread, so the
        // setter's change notification reaches WPF bindings on their own thread, whichever thread
        // raised the event.
        Application.Current.Dispatcher.Invoke(() => NextRetrySeconds = retrySeconds);
    }
}
