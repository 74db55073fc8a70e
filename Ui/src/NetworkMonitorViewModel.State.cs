using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

public sealed partial class NetworkMonitorViewModel : ObservableRecipient
{
    private bool networkWarningShown;
    private int networkResponseTime;
    private DateTime networkFirstFailureTime;

    [ObservableProperty]
    private string? disconnectMessage;

    private void ShowActivationWindow()
    {
        dialogService.OpenDialog<ActivationViewModel>("Activation");
        ActivationStatus = ActivationViewModel.LicenseStatus;
    }

    /// <summary>
    /// The saved copies remember the root folder they were copied from, so the last one gives the
    /// root folder back; with no copies it stays empty.
    /// </summary>
    private void InitializeRootPath(string configFilePath)
    {
        ObsRootPath = ObsInfos?.LastOrDefault(obs => !string.IsNullOrEmpty(obs.ParentObsRootPath))?.ParentObsRootPath ?? string.Empty;
    }

    private void OnObsInfoPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ObsInfo.IsRunning))
            ObsRunningCount = ObsInfos!.Count(obs => obs.IsRunning);
    }

    private Task LoadAsync()
    {
        ObsInfos!.Clear();
        ObsConfig.LoadObsInfos(ObsInfos);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Runs the owner's network check once when the start-up timer fires.
    /// </summary>
    private sealed class NetworkTimerHandler
    {
        public NetworkMonitorViewModel Owner = null!;
        public System.Timers.Timer PollTimer = null!;

        internal void OnElapsed(object? sender, ElapsedEventArgs e) => Owner.OnRefreshTimerTick(sender!, e);
    }

    /// <summary>
    /// The delegates that the view model creates once and shares between instances.
    /// </summary>
    private sealed class NetworkPredicateCache
    {
        public static readonly NetworkPredicateCache Instance = new();
        public static MessageHandler<object, StatusMessage>? NetworkMessageHandler;
        public static Func<ObsInfo, bool>? RunningFilterOne;
        public static Func<ObsInfo, bool>? RunningFilterTwo;

        internal bool IsRunningOne(ObsInfo obs) => obs.IsRunning;

        internal bool IsRunningTwo(ObsInfo obs) => obs.IsRunning;

        internal void HandleMessage(object recipient, StatusMessage message) => ((NetworkMonitorViewModel)recipient).LastMessage = message.Text;
    }
}
