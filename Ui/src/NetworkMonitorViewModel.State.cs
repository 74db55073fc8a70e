using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;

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
}
