/*
 * Holds metadata for one package as a plain mutable object. Five values are public
 * auto-properties, and the rest sit in private fields reached only through paired Get and Set
 * methods. Nothing validates input or raises notifications.
 */
using System;

public sealed class PackageInfo
{
    /// <summary>
    /// Null until SetIdentifier runs, and the setter stores any value, including null or empty,
    /// unchecked.
    /// </summary>
    private string _identifier;
    public string GetIdentifier() => _identifier;
    public void SetIdentifier(string val) => _identifier = val;

    public string DisplayName { get; set; }
    public string Description { get; set; }
    public string Version { get; set; }
    public string Author { get; set; }
    public bool IsEnabled { get; set; }

    private string _location;
    public string GetLocation() => _location;
    public void SetLocation(string val) => _location = val;

    private string _license;
    public string GetLicense() => _license;
    public void SetLicense(string val) => _license = val;

    private string _checksum;
    public string GetChecksum() => _checksum;
    public void SetChecksum(string val) => _checksum = val;

    /// <summary>
    /// Nullable, so GetReleaseDate returns null until a date is stored.
    /// </summary>
    private DateTime? _releaseDate;
    public DateTime? GetReleaseDate() => _releaseDate;
    public void SetReleaseDate(DateTime? val) => _releaseDate = val;

    private bool _verified;
    public bool GetVerified() => _verified;
    public void SetVerified(bool val) => _verified = val;

    private string _notes;
    public string GetNotes() => _notes;
    public void SetNotes(string val) => _notes = val;

    /// <summary>
    /// Defaults to 0, and any double, negative included, is accepted.
    /// </summary>
    private double _rating;
    public double GetRating() => _rating;
    public void SetRating(double val) => _rating = val;

    private bool _hidden;
    public bool GetHidden() => _hidden;
    public void SetHidden(bool val) => _hidden = val;

    private string _category;
    public string GetCategory() => _category;
    public void SetCategory(string val) => _category = val;

    /// <summary>
    /// A long, so sizes beyond int range fit, such as 5,000,000,000 bytes.
    /// </summary>
    private long _sizeBytes;
    public long GetSizeBytes() => _sizeBytes;
    public void SetSizeBytes(long val) => _sizeBytes = val;
}
