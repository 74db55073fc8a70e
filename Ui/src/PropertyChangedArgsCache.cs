/*
 * Holds one preallocated PropertyChanging and PropertyChanged argument object per UserProfile
 * property, so code raising those events can reuse a shared instance instead of allocating on
 * every change.
 */
using System.ComponentModel;

/// <summary>
/// Cached event args for UserProfile's DqTime (13) and Status (14).
/// </summary>
internal static class PropertyChangingArgs
{
    /// <summary>
    /// nameof keeps these names in step if the UserProfile properties are renamed.
    /// </summary>
    public static readonly PropertyChangingEventArgs PropertyChangingArgs13 = new(nameof(UserProfile.DqTime));
    public static readonly PropertyChangingEventArgs PropertyChangingArgs14 = new(nameof(UserProfile.Status));
}

internal static class PropertyChangedArgsCache
{
    public static readonly PropertyChangedEventArgs PropertyChangedArgs13 = new(nameof(UserProfile.DqTime));
    public static readonly PropertyChangedEventArgs PropertyChangedArgs14 = new(nameof(UserProfile.Status));
}
