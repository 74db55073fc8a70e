/*
 * Adds a copied OBS installation to the monitored list, and reloads data behind a busy flag.
 * AddOBSInstanceAsync checks, in order, the license, the root path and the executable in that
 * root, before any copying starts. It then copies the folder on the UI dispatcher, reads version
 * data from the copied executable, and appends the new entry. Each failure shows a warning and
 * stops the method.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using App.Ui;
using CommunityToolkit.Mvvm.ComponentModel;
using Serilog;

public sealed partial class NetworkMonitorViewModel:ObservableRecipient
{
  /// <summary>
  /// IsBusy guards against overlapping reloads: a call made while one is running returns at once
  /// without loading.
  /// </summary>
  private async Task ReloadAsync()
  {
    if (this.IsBusy)
      return;
    try
    {
      this.IsBusy = true;
      this.BusyMessage = StringResources.GetString(-1988407209);
      await this.LoadAsync();
    }
    finally
    {
      // The finally block clears the message and the flag even when LoadAsync throws, so a failed
      // load does not leave the view stuck busy.
      this.BusyMessage = string.Empty;
      this.IsBusy = false;
    }
  }

  public async Task AddOBSInstanceAsync()
  {
    try
    {
      if (this.ActivationViewModel.LicenseStatus != LicenseStatus.Valid)
      {
        System.Windows.MessageBox.Show(StringResources.GetString(-1988407248), StringResources.GetString(-1988408521), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        return;
      }
      if (string.IsNullOrEmpty(this.ObsRootPath))
      {
        System.Windows.MessageBox.Show(StringResources.GetString(-1988407287), StringResources.GetString(-1988406810), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        return;
      }
      ObsInfo obsInfo = new ObsInfo();
      if (string.IsNullOrEmpty(ObsConfig.FindObsExecutable(this.ObsRootPath)))
      {
        System.Windows.MessageBox.Show(StringResources.GetString(-1988406827), StringResources.GetString(-1988406810), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        return;
      }
      // Copies go under a subfolder of the current root path.
      string copiesDir = System.IO.Path.Combine(this.ObsRootPath, StringResources.GetString(-1988406936));
      string newDir;
      try
      {
        // CopyObsFolder shows its own message boxes, so it runs on the UI thread.
        newDir = await System.Windows.Application.Current.Dispatcher.InvokeAsync(() => this.CopyObsFolder(this.ObsRootPath, copiesDir));
      }
      catch (Exception ex)
      {
        Log.Error(ex, StringResources.GetString(-1988406954));
        System.Windows.MessageBox.Show(StringResources.GetString(-1988406961) + ex.Message, StringResources.GetString(-1988406994), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        return;
      }
      // An empty result from CopyObsFolder ends the method with no further message, since that
      // method reports its own problems.
      if (string.IsNullOrEmpty(newDir))
        return;
      string obsExecutable = ObsConfig.FindObsExecutable(newDir);
      if (string.IsNullOrEmpty(obsExecutable))
      {
        System.Windows.MessageBox.Show(StringResources.GetString(-1988407011), StringResources.GetString(-1988406810), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        return;
      }
      try
      {
        // GetVersionInfo throws FileNotFoundException for a missing file, which the inner catch
        // turns into a warning; other exceptions fall through to the outer handler.
        FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(obsExecutable);
        obsInfo.ObsRootPath = newDir;
        obsInfo.ParentObsRootPath = this.ObsRootPath;
        // The version resource may lack these fields, so fixed resource strings stand in for null
        // values.
        obsInfo.ObsVersion = versionInfo.FileVersion ?? StringResources.GetString(-1988406584);
        obsInfo.ObsName = versionInfo.ProductName ?? StringResources.GetString(-1988406593);
        obsInfo.ObsPath = obsExecutable;
        // Ids are count + 1; DeleteObs renumbers the rest after a removal, so they stay 1..n and
        // the new id is unique.
        obsInfo.Id = this.ObsInfos.Count + 1;
        this.ObsInfos.Add(obsInfo);
        // The entry is added before saving, so if SaveConfig throws, the list already holds it and
        // the outer catch reports the error.
        ObsConfig.SaveConfig(this.configFilePath, this.ObsInfos);
        Log.Information(StringResources.GetString(-1988406634));
      }
      catch (FileNotFoundException)
      {
        System.Windows.MessageBox.Show(StringResources.GetString(-1988406647), StringResources.GetString(-1988406690), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
      }
    }
    catch (Exception ex)
    {
      Log.Error(ex, StringResources.GetString(-1988406707));
      System.Windows.MessageBox.Show(StringResources.GetString(-1988406752) + ex.Message, StringResources.GetString(-1988406757), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
    }
  }
}

/// <summary>
/// Carries the file version and product name as two settable strings on top of VersionInfoBase.
/// </summary>
internal sealed class ObsVersionInfo : VersionInfoBase
{
  public string FileVersion { get; set; }

  public string ProductName { get; set; }
}
