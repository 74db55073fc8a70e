using App.Ui;
using CommunityToolkit.Mvvm.ComponentModel;

/// <summary>
/// The activation code the user types and the licence state. Nothing in this program validates a
/// code, so the state stays NotActivated.
/// </summary>
public sealed partial class ActivationViewModel : ObservableObject
{
    [ObservableProperty]
    private string? activeCode;

    public LicenseStatus LicenseStatus { get; }
}
