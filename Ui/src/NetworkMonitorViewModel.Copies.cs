/*
 * Manages copies of one application folder, each tracked as an ObsInfo in the shared ObsInfos
 * collection and saved to configFilePath. Adding a copy checks the license and ObsRootPath, copies
 * the root folder into a new numbered subfolder, finds the executable inside the copy and
 * registers it. Starting a copy launches its executable and records the process id, and an exit
 * handler keeps IsRunning and ObsRunningCount in step. Deleting kills a running copy by that
 * recorded id, removes its folder and entry, renumbers Id as 1-based positions and saves. Adding
 * relies on that numbering when it assigns Count + 1.
 */
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Extensions.Configuration;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Windows;
using AutoUpdaterDotNET;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Ookii.Dialogs.Wpf;
using Serilog;
using static ObsConfig;

public sealed partial class NetworkMonitorViewModel : ObservableRecipient
{
    /// <summary>
    /// Toggles a copy by its IsRunning flag. Stopping kills the process found by the stored Pid,
    /// and starting launches ObsPath with arguments from string resources and the executable's
    /// folder as the working directory.
    /// </summary>
    [RelayCommand]
    private void ToggleObsRun(ObsInfo item)
    {
        try
        {
            // A copy whose executable has been removed is refused before any start or stop is
            // tried; a null item does nothing.
            if (item != null && !File.Exists(item.ObsPath))
            {
                System.Windows.MessageBox.Show(StringResources.GetString(-1988404212), StringResources.GetString(-1988406994), MessageBoxButton.OK, MessageBoxImage.Warning);
                Log.Warning(StringResources.GetString(-1988403775) + item.ObsPath);
                return;
            }

            if (item != null)
            {
                if (item.IsRunning)
                {
                    using (var process = Process.GetProcessById(item.Pid))
                        process.Kill();
                    // Pid is set to -1 once the process is killed, so the entry no longer holds
                    // the id of an ended process.
                    item.Pid = -1;
                    item.IsRunning = false;
                }
                else
                {
                    // The license is checked only before starting, so a running copy can always be
                    // stopped.
                    if (ActivationViewModel.LicenseStatus != App.Ui.LicenseStatus.Valid)
                    {
                        System.Windows.MessageBox.Show(StringResources.GetString(-1988407248), StringResources.GetString(-1988408521), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    var startInfo = new ProcessStartInfo
                    {
                        FileName = item.ObsPath,
                        Arguments = StringResources.GetString(-1988403820),
                        WorkingDirectory = Path.GetDirectoryName(item.ObsPath)
                    };
                    var process = new Process { StartInfo = startInfo };
                    // Without EnableRaisingEvents the Exited handler below would never be called.
                    process.EnableRaisingEvents = true;
                    process.Exited += (sender, args) =>
                    {
                        // Exited is raised off the UI thread, so the flag and the running count
                        // are updated through the dispatcher.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            item.IsRunning = false;
                            ObsRunningCount = ObsInfos.Count(obs => obs.IsRunning);
                        });
                    };
                    process.Start();
                    // The recorded Pid is what the stop branch and DeleteObs later use to find
                    // this process.
                    item.Pid = process.Id;
                    item.IsRunning = true;
                    ObsRunningCount = ObsInfos.Count(obs => obs.IsRunning);
                }
                Log.Debug(StringResources.GetString(-1988403835) + item.IsRunning);
            }
        }
        catch (Exception ex)
        {
            // Only an exception whose message contains the given resource text resets the flag and
            // recounts running copies. Any other failure is only logged.
            if (ex.Message.Contains(StringResources.GetString(-1988403870)))
            {
                item.IsRunning = false;
                ObsRunningCount = ObsInfos.Count(obs => obs.IsRunning);
            }
            Log.Error(ex, StringResources.GetString(-1988403881) + item.IsRunning);
        }
    }

    [RelayCommand]
    private void CopyDeviceId()
    {
        // The text from StringTable is put on the clipboard, confirmed in a message box and
        // written to the debug log.
        var text = StringTable.Instance.GetText();
        Clipboard.SetDataObject(text);
        System.Windows.MessageBox.Show(StringResources.GetString(-1988403934), StringResources.GetString(-1988408688),
            MessageBoxButton.OK, MessageBoxImage.Information);
        Log.Debug(StringResources.GetString(-1988403959) + text);
    }

    [RelayCommand]
    private void DeleteObs(ObsInfo obsInfo)
    {
        try
        {
            // Each caption is looked up in application resources, and the string-resource fallback
            // is used when the lookup finds nothing or finds a non-string.
            string title = Application.Current.TryFindResource(StringResources.GetString(-1988403460)) as string ??
                                        StringResources.GetString(-1988409065);
            string message = Application.Current.TryFindResource(StringResources.GetString(-1988403473)) as string ??
                                            StringResources.GetString(-1988403511);
            string runningMessage = Application.Current.TryFindResource(StringResources.GetString(-1988403572)) as string ??
                                          StringResources.GetString(-1988403602);
            string errorTitle = Application.Current.TryFindResource(StringResources.GetString(-1988403705)) as string;

            // Answering No to the first question leaves everything unchanged. A running copy then
            // needs a second Yes before it is killed.
            if (System.Windows.MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Warning) ==
                MessageBoxResult.No) return;

            if (obsInfo.IsRunning)
            {
                if (System.Windows.MessageBox.Show(runningMessage, title, MessageBoxButton.YesNo, MessageBoxImage.Warning) ==
                    MessageBoxResult.No) return;
                // A running copy is killed, and its exit awaited, before its folder is deleted,
                // because files held by a live process could block the recursive delete.
                using (var process = Process.GetProcessById(obsInfo.Pid))
                {
                    process.Kill();
                    process.WaitForExit();
                }
            }

            // A folder that is already gone is skipped, so the entry can still be removed from the
            // list.
            if (Directory.Exists(obsInfo.ObsRootPath))
                Directory.Delete(obsInfo.ObsRootPath, true);
            ObsInfos.Remove(obsInfo);
            // Ids are rewritten as 1..n in list order. For example, removing Id 2 from 1, 2, 3
            // leaves 1, 2, and the next added copy gets Count + 1 = 3 without a clash.
            for (var i = 0; i < ObsInfos.Count; i++)
                ObsInfos[i].Id = i + 1;
            SaveConfig(configFilePath, ObsInfos);
            Log.Debug(StringResources.GetString(-1988403202));
        }
        catch (Exception ex)
        {
            // If the failure comes before Remove, the entry stays in the list and the config is
            // not saved.
            Log.Error(ex, StringResources.GetString(-1988403245));
            var errorCaption = Application.Current.TryFindResource(StringResources.GetString(-1988403705)) as string ??
                                            StringResources.GetString(-1988406994);
            System.Windows.MessageBox.Show(errorCaption + StringResources.GetString(-1988403258) + ex.Message,
                errorCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    [RelayCommand]
    private void ShowAboutDialog()
    {
        dialogService.OpenDialog<AboutViewModel>(StringResources.GetString(-1988403249));
    }

    public static void CreateShortcut(string targetPath, string shortcutPath, string workingDirectory)
    {
        // Creates a COM object from a class id held in string resources and calls it late-bound
        // through dynamic. A suffix from resources is appended to shortcutPath to form the file
        // name.
        var shell = (dynamic)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid(StringResources.GetString(-1988403270))));
        var shortcutFile = shortcutPath + StringResources.GetString(-1988403323);
        var shortcut = (dynamic)shell.CreateShortcut(shortcutFile);
        shortcut.Description = StringResources.GetString(-1988403331);
        shortcut.TargetPath = targetPath;
        shortcut.WorkingDirectory = workingDirectory;
        shortcut.Save();
    }

    private string CopyObsFolder(string sourceDir, string destinationDir)
    {
        try
        {
            // The thrown exception is caught below, so callers see a message box and an empty
            // string rather than an exception.
            if (string.IsNullOrEmpty(sourceDir) || string.IsNullOrEmpty(destinationDir))
            {
                throw new ArgumentException(StringResources.GetString(-1988403361));
            }

            if (!Directory.Exists(destinationDir)) Directory.CreateDirectory(destinationDir);

            // A single trailing separator is forced so the StartsWith checks below match only
            // paths inside the destination, not a sibling folder whose name merely begins with the
            // same text.
            destinationDir = destinationDir.TrimEnd(Path.DirectorySeparatorChar) +
                              Path.DirectorySeparatorChar;
            // The index starts at the count of matching subfolders plus one and is increased while
            // that name exists. For example, with two matches and the name for 3 already taken,
            // the new folder gets 4.
            var existingDirs = Directory.GetDirectories(destinationDir, StringResources.GetString(-1988403394));
            var index = existingDirs.Length + 1;
            var newDir = System.IO.Path.Combine(destinationDir, $"{StringResources.GetString(-1988403440)}{index}");
            while (Directory.Exists(newDir))
            {
                index++;
                newDir = System.IO.Path.Combine(destinationDir, $"{StringResources.GetString(-1988403440)}{index}");
            }
            Directory.CreateDirectory(newDir);

            //复制源目录
            var sourceDirs = System.IO.Directory.GetDirectories(sourceDir, StringResources.GetString(-1988399605),
                SearchOption.AllDirectories);

            // Folders are walked recursively and recreated under newDir by their path relative to
            // sourceDir. For example, source C:\a with C:\a\bin\x becomes newDir\bin\x.
            for (var i = 0; i < sourceDirs.Length; i++)
            {
                var dir = sourceDirs[i];
                // The destination can sit inside the source, as it does for AddObsFromFolder, so
                // anything under it is skipped. That keeps earlier copies and the new folder from
                // being copied again. The separator is appended so the destination folder itself
                // also matches.
                if (!(dir + Path.DirectorySeparatorChar).StartsWith(destinationDir, StringComparison.OrdinalIgnoreCase)
                   )
                {
                    var targetDir =
                        Path.Combine(newDir,
                            dir.Substring(sourceDir.Length)
                                .TrimStart(Path.DirectorySeparatorChar));
                    if (!string.IsNullOrEmpty(targetDir)) Directory.CreateDirectory(targetDir);
                }
            }

            //复制源文件
            var sourceFiles =
                System.IO.Directory.GetFiles(sourceDir, StringResources.GetString(-1988403455), SearchOption.AllDirectories);

            // Files are filtered the same way and overwrite any existing target. Their parent
            // folder is created again in case the folder pass did not make it.
            for (var j = 0; j < sourceFiles.Length; j++)
            {
                var file = sourceFiles[j];
                if (!file.StartsWith(destinationDir, StringComparison.OrdinalIgnoreCase)
                   )
                {
                    var targetFile =
                        Path.Combine(newDir,
                            file.Substring(sourceDir.Length)
                                .TrimStart(Path.DirectorySeparatorChar));
                    var targetFileDir = Path.GetDirectoryName(targetFile);
                    if (!string.IsNullOrEmpty(targetFileDir))
                    {
                        Directory.CreateDirectory(targetFileDir);
                        System.IO.File.Copy(file, targetFile, true);
                    }
                }
            }

            Log.Debug(StringResources.GetString(-1988403445));
            // The caller treats an empty return as failure and a non-empty one as the path of the
            // finished copy.
            return newDir;
        }
        catch (Exception ex)
        {
            Log.Error(ex, StringResources.GetString(-1988406954));
            System.Windows.MessageBox.Show(StringResources.GetString(-1988406961) + ex.Message, StringResources.GetString(-1988406994),
                MessageBoxButton.OK, MessageBoxImage.Warning);
            return string.Empty;
        }
    }

    /// <summary>
    /// Adds a copy only when the license is valid, ObsRootPath is set and an executable is found in
    /// it. Each refusal shows a warning and returns before anything is copied.
    /// </summary>
    private void AddObsFromFolder()
    {
        try
        {
            if (ActivationViewModel.LicenseStatus != App.Ui.LicenseStatus.Valid)
            {
                System.Windows.MessageBox.Show(StringResources.GetString(-1988407248), StringResources.GetString(-1988408521), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            //如果OBS根文件夹为空，则返回
            if (string.IsNullOrEmpty(ObsRootPath))
            {
                System.Windows.MessageBox.Show(StringResources.GetString(-1988407287), StringResources.GetString(-1988406810),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }
            // The new entry is filled and added only after the copy and the executable lookup
            // succeed.
            ObsInfo obsInfo = new ObsInfo();
            //验证根文件夹是否为OBS的文件夹
            if (string.IsNullOrEmpty(FindObsExecutable(ObsRootPath)))
            {
                System.Windows.MessageBox.Show(StringResources.GetString(-1988406827), StringResources.GetString(-1988406810),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // The copies folder lies inside the root, which is why CopyObsFolder excludes its own
            // destination.
            var copiesDir = System.IO.Path.Combine(ObsRootPath, StringResources.GetString(-1988406936));
            var newDir = CopyObsFolder(ObsRootPath, copiesDir);

            if (string.IsNullOrEmpty(newDir))
            {
                return;
            }

            // The executable is searched again inside the copy so the stored ObsPath points into
            // the copy, not the original root.
            var obsExecutable = FindObsExecutable(newDir);
            if (string.IsNullOrEmpty(obsExecutable))
            {
                System.Windows.MessageBox.Show(StringResources.GetString(-1988407011), StringResources.GetString(-1988406810), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                //尝试获取可执行文件的描述信息
                var versionInfo = FileVersionInfo.GetVersionInfo(obsExecutable);
                obsInfo.ObsRootPath = newDir;
                obsInfo.ParentObsRootPath = ObsRootPath;
                // A missing FileVersion or ProductName falls back to fixed resource text, so
                // neither field is left null.
                obsInfo.ObsVersion = versionInfo.FileVersion ?? StringResources.GetString(-1988406584);
                obsInfo.ObsName = versionInfo.ProductName ?? StringResources.GetString(-1988406593);
                obsInfo.ObsPath = obsExecutable;
                // Count + 1 matches the 1-based renumbering done in DeleteObs.
                obsInfo.Id = ObsInfos.Count + 1;
                ObsInfos.Add(obsInfo);
                SaveConfig(configFilePath, ObsInfos);
                Log.Information(StringResources.GetString(-1988406634));
            }
            catch (FileNotFoundException)
            {
                // If version info cannot be read, a warning is shown and nothing is registered or
                // saved, though the copied folder stays on disk.
                System.Windows.MessageBox.Show(StringResources.GetString(-1988406647), StringResources.GetString(-1988406690),
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        catch (Exception ex)
        {
            // Any other failure is logged and shown as an error with the exception message.
            Log.Error(ex, StringResources.GetString(-1988406707));
            System.Windows.MessageBox.Show(StringResources.GetString(-1988406752) + ex.Message, StringResources.GetString(-1988406757), MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }
}
