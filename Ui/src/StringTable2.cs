/*
 * Strings are fetched from a channel host: a static constructor first loads an embedded resource
 * stream into the host under a key, and each getter then calls Invoke on that same host with the
 * stream and its own key. DecodeWithFlag passes a boolean along as the only argument. The nested
 * classes choose which hardware identifiers a WindowsDeviceIdBuilder receives.
 */
using DeviceId;

public static class StringTable2
{
    /// <summary>
    /// Runs once, before any static member is first used, so the Load call on the host always comes
    /// before every Invoke call below.
    /// </summary>
    static StringTable2()
    {
        EmbeddedResources.GetChannelHost().Load(
            EmbeddedResources.GetResourceStream(),
            "VI<qDA7]@Q",
            null);
    }

    /// <summary>
    /// Each getter passes the stream, its own key and no arguments to Invoke, then casts the
    /// result; a non-string result throws InvalidCastException, while null is returned as null.
    /// </summary>
    public static string GetFirstLabel() => (string)EmbeddedResources.GetChannelHost().
        Invoke(EmbeddedResources.GetResourceStream(),
            "\"^tkMA7]@W", null);

    public static string GetSecondLabel() => (string)
        EmbeddedResources.GetChannelHost().
        Invoke(EmbeddedResources.GetResourceStream(),
            "Rpfc9A7]@+", null);

    public static string GetThirdLabel() => (string)
        EmbeddedResources.GetChannelHost().
        Invoke(EmbeddedResources.GetResourceStream(),
            "nR5m:A7]@%", null);

    public static string GetFourthLabel() => (string)
        EmbeddedResources.GetChannelHost().
        Invoke(EmbeddedResources.GetResourceStream(),
            "#%:tNA7]@0", null);

    public static string GetFifthLabel() => (string)
        EmbeddedResources.GetChannelHost().
        Invoke(EmbeddedResources.GetResourceStream(),
            "ZXI<QA7]@.", null);

    public static string GetSixthLabel() => (string)
        EmbeddedResources.GetChannelHost().
        Invoke(EmbeddedResources.GetResourceStream(),
            ":gmgCA7]@:", null);

    public static string GetSeventhLabel() => (string)
        EmbeddedResources.GetChannelHost().
        Invoke(EmbeddedResources.GetResourceStream(),
            "!b#PJA7]@9", null);

    public static string GetEighthLabel() => (string)EmbeddedResources.GetChannelHost().
        Invoke(EmbeddedResources.GetResourceStream(),
            "SRGu;A7]?V", null);

    private static string cachedValue;

    /// <summary>
    /// Unlike the getters, this passes the flag as the single element of the argument array.
    /// </summary>
    internal static string DecodeWithFlag(bool useSystemUuidOnly) =>
        (string)EmbeddedResources.GetChannelHost().Invoke(
            EmbeddedResources.GetResourceStream(),
            "8mu1=A7]?S",
            new object[] { useSystemUuidOnly });

    private static readonly object syncRoot;

    /// <summary>
    /// Holds one flag that decides which identifiers ApplyIdentifiers adds to a builder.
    /// </summary>
    private sealed class IdentifierSelection
    {
        public bool UseSystemUuidOnly;

        internal void ApplyIdentifiers(WindowsDeviceIdBuilder builder)
        {
            // When the flag is set, only the system UUID is added. Otherwise the processor ID,
            // motherboard serial and system UUID are added in that order, so the two modes give
            // the builder different sets of components.
            if (this.UseSystemUuidOnly)
            {
                builder.AddSystemUuid();
            }
            else
            {
                builder.AddProcessorId().AddMotherboardSerialNumber().AddSystemUuid();
            }
        }
    }

    /// <summary>
    /// Each instance method adds exactly one identifier to the builder it is given; Instance is a
    /// single shared object these methods can be bound to.
    /// </summary>
    [System.Serializable]
    private sealed class DeviceIdSteps
    {
        public static readonly DeviceIdSteps Instance = new DeviceIdSteps();
        public static System.Action<WindowsDeviceIdBuilder> MotherboardSerialAction;
        public static System.Action<WindowsDeviceIdBuilder> ProcessorIdAction;
        public static System.Action<WindowsDeviceIdBuilder> MachineGuidAction;
        public static System.Action<WindowsDeviceIdBuilder> SystemUuidAction;
        internal void AddMotherboardSerial(WindowsDeviceIdBuilder builder)
        {
            builder.AddMotherboardSerialNumber();
        }

        internal void AddProcessor(WindowsDeviceIdBuilder builder)
        {
            builder.AddProcessorId();
        }

        internal void AddMachineGuid(WindowsDeviceIdBuilder builder)
        {
            builder.AddMachineGuid();
        }

        internal void AddSystemUuid(WindowsDeviceIdBuilder builder)
        {
            builder.AddSystemUuid();
        }
    }
}
