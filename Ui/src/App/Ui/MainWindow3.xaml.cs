/*
 * About window that sets an AboutViewModel as its DataContext, loads its version info, and opens
 * clicked links through the shell. The update button first works out the installed version from
 * the informational-version attribute. It then subscribes AutoUpdaterOnCheckForUpdateEvent and
 * starts AutoUpdater.NET against a URL from StringResources. The handler chooses between an
 * OK-only dialog for a required minimum version and a Yes/No prompt. On acceptance it downloads
 * and shuts the app down. On every path it unsubscribes itself, so each click leaves only one live
 * handler.
 */
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;
using AutoUpdaterDotNET;
using Serilog;

namespace App.Ui;

public sealed partial class MainWindow3 : Window
{
    public MainWindow3()
    {
        InitializeComponent();
        Hotfix.AttachAbout(this);
        DataContext = new AboutViewModel();

        ((AboutViewModel)DataContext).LoadVersionInfo();
    }
    /// <summary>
    /// 链接点击事件
    /// </summary>
    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        // UseShellExecute must be true for a URI to open in its default handler on .NET Core and
        // later.
        var psi = new ProcessStartInfo
        {
            FileName = e.Uri.AbsoluteUri,
            UseShellExecute = true
        };
        Process.Start(psi);
        e.Handled = true;
    }
    
    private void BtnUpdate_OnClick(object sender, RoutedEventArgs e)
    {
        // GetEntryAssembly can return null, so the executing assembly is used instead.
        var informationalVersion = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly())
            .GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
        if (!string.IsNullOrWhiteSpace(informationalVersion))
        {
            // Strips build metadata: "1.4.2+a1b2c3" becomes "1.4.2", which Version can parse. A
            // '+' at index 0 is left in place and the parse then fails.
            var plusIndex = informationalVersion.IndexOf('+');
            if (plusIndex > 0)
                informationalVersion = informationalVersion.Substring(0, plusIndex);

            // If parsing fails, InstalledVersion keeps whatever value AutoUpdater already has.
            if (Version.TryParse(informationalVersion, out var parsedVersion))
                AutoUpdater.InstalledVersion = parsedVersion;
        }

        AutoUpdater.Mandatory = true;
        AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEvent;
        AutoUpdater.Start(StringResources.GetString(-1988418115));
    }

    private void AutoUpdaterOnCheckForUpdateEvent(UpdateInfoEventArgs args)
    {
        if (args.Error == null)
        {
            if (args.IsUpdateAvailable)
            {
                MessageBoxResult dialogResult;
                var installedVersion = AutoUpdater.InstalledVersion
                                       ?? Assembly.GetEntryAssembly()?.GetName().Version
                                       ?? new Version(0, 0, 0, 0);
                // An unparsable MinimumVersion gives null. Since Version compares greater than
                // null, installed < null is false and the Yes/No prompt is shown.
                var minimumVersion = Version.TryParse(args.Mandatory.MinimumVersion, out var parsedMinimum) ? parsedMinimum : null;
                // For example, installed 1.0.0 with a mandatory minimum of 1.2.0 shows an OK-only
                // dialog. OK counts as acceptance below, so the update cannot be declined.
                if (args.Mandatory.Value && installedVersion < minimumVersion)
                {
                    dialogResult = MessageBox.Show(StringResources.GetString(-1988418191),
                        StringResources.GetString(-1988418230), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    dialogResult =
                        MessageBox.Show($@"{StringResources.GetString(-1988418245)}{args.CurrentVersion}{StringResources.GetString(-1988418262)}{args.InstalledVersion}{StringResources.GetString(-1988418297)}",
                        StringResources.GetString(-1988417816),
                            MessageBoxButton.YesNo, MessageBoxImage.Information);
                }

                if (dialogResult.Equals(MessageBoxResult.Yes) || dialogResult.Equals(MessageBoxResult.OK))
                {
                    try
                    {
                        // The app shuts down only when DownloadUpdate returns true; a false return
                        // leaves it running.
                        if (AutoUpdater.DownloadUpdate(args))
                        {
                            System.Windows.Application.Current.Shutdown();
                        }
                    }
                    catch (Exception exception)
                    {
                        Log.Warning(StringResources.GetString(-1988417827) + exception.Message);
                        MessageBox.Show(exception.Message, exception.GetType().ToString(), MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
            }
            else
            {
                MessageBox.Show(StringResources.GetString(-1988417870), StringResources.GetString(-1988417899), MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
        }
        else
        {
            // Network failures get a fixed message; any other error shows its own message and type
            // name.
            if (args.Error is WebException)
            {
                Log.Warning(StringResources.GetString(-1988417914));
                MessageBox.Show(
                    StringResources.GetString(-1988417969),
                    StringResources.GetString(-1988417542), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                Log.Warning(StringResources.GetString(-1988417555) + args.Error.Message);
                MessageBox.Show(args.Error.Message, args.Error.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Unsubscribing here keeps the next click's subscription from adding a second copy of this
        // handler.
        AutoUpdater.CheckForUpdateEvent -= AutoUpdaterOnCheckForUpdateEvent;
    }
}
