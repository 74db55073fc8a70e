// Stand-in for VistaFolderBrowserDialog of the Ookii.Dialogs.Wpf package, which no registry here
// serves. It hands on to WPF's own folder dialog.
using Microsoft.Win32;

namespace Ookii.Dialogs.Wpf;

public sealed class VistaFolderBrowserDialog
{
    public string? Description { get; set; }

    public string SelectedPath { get; set; } = string.Empty;

    public bool? ShowDialog()
    {
        var dialog = new OpenFolderDialog { Title = Description, FolderName = SelectedPath };
        var result = dialog.ShowDialog();
        if (result == true)
            SelectedPath = dialog.FolderName;
        return result;
    }
}
