/*
 * Lists the outcomes a license check can report, each with a fixed integer value.
 */
namespace App.Ui;

public enum LicenseStatus
{
    /// <summary>
    /// An unassigned LicenseStatus defaults to zero, so it reads as NotActivated.
    /// </summary>
    NotActivated = 0,
    Valid = 1,
    Expired = 2,
    Invalid = 3,
    InvalidSignature = 4,
    HardwareMismatch = 5,
    FilesInconsistent = 6,
    Error = 7
}
