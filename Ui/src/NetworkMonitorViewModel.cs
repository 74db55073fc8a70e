/*
 * Backs a monitoring window that tracks OBS instances and the network status, and lets the user
 * choose the interface language and an OBS root folder. The constructor wires the shared
 * messenger, loads the OBS list from the config file, hooks change handlers on each instance and
 * on the list itself, fills the language list, and starts two timers. Both timers call
 * OnRefreshTimerTick, which is the entry point for each network check. PageLoader reports results
 * back through its Completed and NextRetrySecondsChanged events.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using App.Ui;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Ookii.Dialogs.Wpf;
using Serilog;

public sealed partial class NetworkMonitorViewModel : ObservableRecipient
{
    private string configFilePath;
    private readonly Random random;
    [ObservableProperty]
    private string? lastMessage;
    private readonly PageLoader networkMonitor;
    private string? networkStatusMessage;
    private string? busyMessage;
    private readonly IDialogService dialogService;
    private readonly IViewService viewService;
    private readonly ActivationViewModel activationViewModel;
    /// <summary>
    /// Created by StartRefreshTimer as a one-shot timer, so each tick fires only once unless it is
    /// started again.
    /// </summary>
    private System.Timers.Timer refreshTimer;
    private readonly IMessenger? messenger;
    public ActivationViewModel ActivationViewModel => activationViewModel;

    [ObservableProperty]
    private UserProfile user;

    [ObservableProperty]
    private int obsRunningCount;

    [ObservableProperty]
    private string? obsRootPath;

    [ObservableProperty]
    private LicenseStatus activationStatus;

    public ObservableCollection<LanguageItem> LanguageItems
    {
        get => languageItems;
        // SetProperty raises PropertyChanged only when a different collection instance is
        // assigned.
        set => base.SetProperty(ref languageItems, value, nameof(LanguageItems));
    }

    private ObservableCollection<LanguageItem> languageItems;

    public LanguageItem SelectedLanguage
    {
        get => selectedLanguage;
        set
        {
            // SetProperty returns false when the same item is assigned again, so the culture
            // changes only on a real, non-null change.
            if (SetProperty(ref selectedLanguage, value) && value != null)
            {
                LocalizationManager.GetInstance().ChangeCulture(value.CultureName);
            }
        }
    }

    private LanguageItem selectedLanguage;

    private bool isNetworkAvailable;
    [ObservableProperty]
    private string? expirationDate;
    private string? connectedHost;
    
    [ObservableProperty]
    private ObservableCollection<ObsInfo>? obsInfos;

    [ObservableProperty]
    private int successCount;
    private int consecutiveNetworkFailures;
    [ObservableProperty]
    private DateTime lastCheckTime;
    private bool isChecking;
    private int nextRetrySeconds;
    private bool isBusy;
    public NetworkMonitorViewModel(ActivationViewModel activationViewModel, IDialogService dialogService, IMessenger messenger, UserProfile user, IViewService viewService)
    {
        configFilePath = ObsConfig.GetConfigFilePath();
        random = new Random();
        lastMessage = string.Empty;
        networkMonitor = new PageLoader();
        networkStatusMessage = string.Empty;
        connectedHost = string.Empty;
        busyMessage = string.Empty;
        this.activationViewModel = activationViewModel;
        this.dialogService = dialogService;
        this.messenger = messenger;
        this.viewService = viewService;
        User = user;
        // The recipient overload hands the view model in as a parameter, so the handler does not
        // capture this; every StatusMessage overwrites LastMessage with its Text.
        this.messenger.Register<NetworkMonitorViewModel, StatusMessage>(this, (recipient, message) => recipient.LastMessage = message.Text);
        this.messenger.Register<UserContext>(this, OnUserLoaded);
        StartRefreshTimer();
        // The collection must exist before LoadObsInfos fills it and before the PropertyChanged
        // hooks below.
        ObsInfos = [];
        ObsConfig.LoadObsInfos(ObsInfos);
        InitializeRootPath(configFilePath);
        
        foreach (var obsInfo in ObsInfos)
        {
            obsInfo.PropertyChanged += OnObsInfoPropertyChanged;
        }
        
        // 监听集合变化
        ObsInfos.CollectionChanged += OnObsInfosCollectionChanged;
        
        LoadLanguages();

        IsNetworkAvailable = false;
        NetworkStatusMessage = string.Empty;
        NetworkResponseTime = 0;
        ConnectedHost = string.Empty;
        
        // Subscribed after the network properties are reset, so the first check starts from empty
        // status values.
        networkMonitor.Completed += OnNetworkStatusChanged;
        networkMonitor.NextRetrySecondsChanged += OnNextRetrySecondsChanged;
        
        // Also a one-shot timer, firing 3000 ms after construction, that runs the first network
        // check.
        var pollTimer = new System.Timers.Timer(3000) { AutoReset = false };
        // Shares its handler with refreshTimer, so the first check takes the same path as the
        // periodic ones.
        pollTimer.Elapsed += OnRefreshTimerTick;
        pollTimer.Start();
    }
    private void LoadLanguages()
    {
        var localization = LocalizationManager.GetInstance();
        LanguageItems = new ObservableCollection<LanguageItem>();
        foreach (var culture in localization.GetSupportedCultures())
        {
            var languageItem = new LanguageItem(culture.Name);
            LanguageItems.Add(languageItem);
            // Assigning through the property setter also calls ChangeCulture with the culture that
            // is already current.
            if (culture.Name == localization.GetCurrentCultureName())
            {
                SelectedLanguage = languageItem;
            }
        }
    }
    private void StartRefreshTimer()
    {
        try
        {
            refreshTimer = new System.Timers.Timer(GetRefreshInterval());
            refreshTimer.Elapsed += OnRefreshTimerTick;
            // With AutoReset off the timer fires once, so OnRefreshTimerTick has to restart it
            // to get another round.
            refreshTimer.AutoReset = false;
            refreshTimer.Start();
            Log.Debug(StringResources.GetString(-1988404088));
        }
        catch (Exception ex)
        {
            Log.Error(ex, StringResources.GetString(-1988404123));
        }
    }
    /// <summary>
    /// Random.Next returns the lower bound when both bounds are equal, so the interval is always
    /// 600000 ms, which is ten minutes.
    /// </summary>
    private double GetRefreshInterval() => random.Next(600000, 600000);
    private void StopAllProcesses()
    {
        var runningInfos = ObsInfos.Where(obs => obs.IsRunning);
        foreach (var target in runningInfos)
        {
            try
            {
                // The using block releases the process handle after Kill. If GetProcessById or
                // Kill throws, Pid and IsRunning stay unchanged and only the error is logged.
                using (var process = Process.GetProcessById(target.Pid))
                    process.Kill();
                target.Pid = -1;
                target.IsRunning = false;
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"{StringResources.GetString(-1988404148)}{target.Pid}{StringResources.GetString(-1988401242)}");
            }
        }

        // The count is taken after the loop, so any instance that failed to stop is still counted
        // as running.
        ObsRunningCount = ObsInfos.Count(obs => obs.IsRunning);
    }
    private void ResetState()
    {
    }
    /// <summary>
    /// Keeps the PropertyChanged subscriptions matched to the collection's contents, so removed
    /// instances no longer call OnObsInfoPropertyChanged.
    /// </summary>
    private void OnObsInfosCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // 处理新增OBS实例
        if (e.NewItems != null)
        {
            foreach (ObsInfo obsInfo in e.NewItems)
            {
                obsInfo.PropertyChanged += OnObsInfoPropertyChanged;
            }
        }
        
        // 处理移除OBS实例
        if (e.OldItems != null)
        {
            foreach (ObsInfo obsInfo in e.OldItems)
            {
                obsInfo.PropertyChanged -= OnObsInfoPropertyChanged;
            }
        }
    }

    [RelayCommand]
    private void BrowseRootPath()
    {
        var dialog = new VistaFolderBrowserDialog
        {
            Description = StringResources.GetString(-1988404205)
        };
        
        // ShowDialog returns a nullable bool that is true only when the user confirms, so
        // cancelling leaves ObsRootPath unchanged.
        if (dialog.ShowDialog() == true)
        {
            ObsRootPath = dialog.SelectedPath;
        }
    }
}
