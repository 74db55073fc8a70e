using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Windows;

public sealed partial class NetworkMonitorViewModel : ObservableRecipient
{
    public bool IsNetworkAvailable
    {
        get => isNetworkAvailable;
        // SetProperty raises PropertyChanged only when the value differs, so writing the same flag
        // again does not refresh bindings.
        set => SetProperty(ref isNetworkAvailable, value);
    }

    public string NetworkStatusMessage
    {
        get => filterText;
        set => SetProperty(ref filterText, value);
    }

    public int NetworkResponseTime
    {
        get => networkResponseTime;
        set => SetProperty(ref networkResponseTime, value);
    }

    public string ConnectedHost
    {
        get => lastError;
        set => SetProperty(ref lastError, value);
    }

    public int ConsecutiveNetworkFailures
    {
        get => failureCount;
        set => SetProperty(ref failureCount, value);
    }

    public DateTime NetworkFirstFailureTime
    {
        get => networkFirstFailureTime;
        set => SetProperty(ref networkFirstFailureTime, value);
    }

    public int NextRetrySeconds
    {
        get => pendingCount;
        set => SetProperty(ref pendingCount, value);
    }

    public bool IsBusy
    {
        get => isBusy;
        set => SetProperty(ref isBusy, value);
    }

    public string BusyMessage
    {
        get => hostAddress;
        set => SetProperty(ref hostAddress, value);
    }

    private AsyncRelayCommand? refreshProcessesCommand;
    private RelayCommand<ObsInfo>? killProcessCommand;
    private RelayCommand? clearCommand;
    private RelayCommand<ObsInfo>? selectProcessCommand;
    private RelayCommand? saveCommand;
    private RelayCommand? resetCommand;
    private AsyncRelayCommand? stopAllCommand;
    private AsyncRelayCommand? reconnectCommand;

    /// <summary>
    /// Each command is created on first access and then cached in its field, so every binding reads
    /// the same instance and its CanExecute state.
    /// </summary>
    public IRelayCommand SetObsRootPathCommand => browseRootPathCommand ??= new RelayCommand(BrowseRootPath);

    /// <summary>
    /// AsyncRelayCommand tracks its running task, so the view can watch execution while the add
    /// runs without blocking the UI thread.
    /// </summary>
    public IAsyncRelayCommand AddObsCommand => refreshProcessesCommand ??= new AsyncRelayCommand(AddOBSInstanceAsync);

    public IRelayCommand<ObsInfo> StartOrStopCommand => killProcessCommand ??= new RelayCommand<ObsInfo>(ToggleObsRun);

    public IRelayCommand GetDeviceIdCommand => clearCommand ??= new RelayCommand(CopyObsPath);

    public IRelayCommand<ObsInfo> RemoveObsCommand => selectProcessCommand ??= new RelayCommand<ObsInfo>(DeleteObs);

    public IRelayCommand OpenAboutCommand => saveCommand ??= new RelayCommand(ShowSettingsDialog);

    public IRelayCommand ShowActivationWindowCommand => resetCommand ??= new RelayCommand(ShowActivationWindow);

    public IAsyncRelayCommand TestNtpCacheCommand => stopAllCommand ??= new AsyncRelayCommand(ShowTimeSyncDiagnosticsAsync);

    public IAsyncRelayCommand ShowNetworkDiagnosticsCommand => reconnectCommand ??= new AsyncRelayCommand(ProbeAndNotifyAsync);

    private void OnUserLoaded(object sender, UserContext context)
    {
        User = context.GetUser();
    }

    /// <summary>
    /// The sender is ignored; only the seconds reach the view.
    /// </summary>
    private void InvokeOnUiThread(object sender, int retrySeconds)
    {
        // Invoke blocks the calling thread until the UI thread has run the assignment, so the
        // bound countdown changes on the dispatcher thread and the caller resumes only after the
        // new value is set.
        Application.Current.Dispatcher.Invoke(() => NextRetrySeconds = retrySeconds);
    }
}
