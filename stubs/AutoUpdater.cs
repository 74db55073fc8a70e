// Stand-in for the AutoUpdater.NET package, which no registry here serves: the members that the
// About window calls. Start reads the update XML (<item> with <version>, <url> and
// <mandatory minVersion="...">) and raises CheckForUpdateEvent; DownloadUpdate fetches the file to
// the temp folder and starts it.
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Xml.Linq;

namespace AutoUpdaterDotNET;

public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

public static class AutoUpdater
{
    private static readonly HttpClient Client = new();

    public static Version? InstalledVersion { get; set; }

    public static bool Mandatory { get; set; }

    public static event CheckForUpdateEventHandler? CheckForUpdateEvent;

    public static async void Start(string url)
    {
        var args = new UpdateInfoEventArgs { InstalledVersion = InstalledVersion ?? Assembly.GetEntryAssembly()?.GetName().Version };
        try
        {
            var item = XDocument.Parse(await Client.GetStringAsync(url)).Root!;
            var mandatory = item.Element("mandatory");
            args.CurrentVersion = Version.Parse((string)item.Element("version")!);
            args.DownloadURL = (string?)item.Element("url");
            args.Mandatory = new Mandatory
            {
                Value = Mandatory || (bool?)mandatory == true,
                MinimumVersion = (string?)mandatory?.Attribute("minVersion")
            };
            args.IsUpdateAvailable = args.InstalledVersion == null || args.CurrentVersion > args.InstalledVersion;
        }
        catch (Exception ex)
        {
            args.Error = ex;
        }
        // With no CheckForUpdateEvent handler this stub reports nothing, whereas AutoUpdater.NET
        // then shows its own update dialog.
        CheckForUpdateEvent?.Invoke(args);
    }

    /// <summary>
    /// Downloads synchronously and starts the file without any window, unlike AutoUpdater.NET,
    /// whose DownloadUpdate shows a download dialog.
    /// </summary>
    public static bool DownloadUpdate(UpdateInfoEventArgs args)
    {
        if (string.IsNullOrEmpty(args.DownloadURL))
            return false;
        var file = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(args.DownloadURL).LocalPath));
        using (var download = Client.GetStreamAsync(args.DownloadURL).GetAwaiter().GetResult())
        using (var output = File.Create(file))
            download.CopyTo(output);
        return Process.Start(new ProcessStartInfo(file) { UseShellExecute = true }) != null;
    }
}

public sealed class UpdateInfoEventArgs : EventArgs
{
    public Exception? Error { get; set; }

    public bool IsUpdateAvailable { get; set; }

    public Mandatory Mandatory { get; set; } = new();

    public Version? CurrentVersion { get; set; }

    public Version? InstalledVersion { get; set; }

    public string? DownloadURL { get; set; }
}

public sealed class Mandatory
{
    public bool Value { get; set; }

    public string? MinimumVersion { get; set; }
}
