/*
 * Starts the WPF application: on startup it points the global Serilog logger at a debug-level
 * file, fills a dependency-injection container with the view models, messenger and dialog service,
 * then resolves and shows the main window from it; on exit it flushes the log.
 */
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace App.Ui;

public sealed partial class MainApplication : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        Log.Logger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.File(Hotfix.LogPath()).CreateLogger();

        var services = new ServiceCollection();
        services.AddSingleton<ActivationViewModel>();
        services.AddSingleton<UserProfile>();
        services.AddSingleton<IMessenger>(WeakReferenceMessenger.Default);
        services.AddSingleton<DialogService>();
        // One DialogService singleton backs both IDialogService and IViewService, so both
        // interfaces resolve to the same instance.
        services.AddSingleton<IDialogService>(provider => provider.GetRequiredService<DialogService>());
        services.AddSingleton<IViewService>(provider => provider.GetRequiredService<DialogService>());
        services.AddTransient<AboutViewModel>();
        services.AddSingleton<NetworkMonitorViewModel>();
        services.AddSingleton<MainWindow>();

        // Resolving MainWindow builds its NetworkMonitorViewModel through the constructor.
        MainWindow = services.BuildServiceProvider().GetRequiredService<MainWindow>();
        MainWindow.Show();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // Flushing before base.OnExit writes out buffered log events while the process is still
        // alive.
        Log.CloseAndFlush();
        base.OnExit(e);
    }
}
