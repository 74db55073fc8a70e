/*
 * Holds one record's fields as observable state. The toolkit turns each marked field into a public
 * property that raises change notifications only when the new value differs from the stored one.
 */
using CommunityToolkit.Mvvm.ComponentModel;

public sealed partial class ObsInfo : ObservableObject
{
    [ObservableProperty]
    private int id;
    [ObservableProperty]
    private string? obsName;
    [ObservableProperty]
    private string? osarc;
    [ObservableProperty]
    private string? nikename;
    [ObservableProperty]
    private string? obsPath;
    [ObservableProperty]
    private string? parentObsRootPath;
    [ObservableProperty]
    private string? obsRootPath;
    [ObservableProperty]
    private string? obsVersion;
    [ObservableProperty]
    private string? config;
    [ObservableProperty]
    private string? desc;
    [ObservableProperty]
    private int pid;
    [ObservableProperty]
    private bool isRunning;
}
