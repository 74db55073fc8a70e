internal sealed class StringTable

{

    private static StringWrapper current;

    public static readonly StringWrapper Default;

    public static readonly string Source;

    internal static readonly StringWrapper Primary;

    internal static readonly StringWrapper Secondary;

    /// <summary>
    /// The device id, as StringTable2 gives it.
    /// </summary>
    internal static StringWrapper Instance => current;

    /// <summary>
    /// Runs once, before the first use of any static member, so the fields are set up before Get or
    /// Find can be called.
    /// </summary>
    static StringTable()

    {

        EmbeddedResources.GetChannelHost().Load(EmbeddedResources.GetResourceStream(), "b$eahA7]@s", null);

        current = new StringWrapper();

        current.SetText(StringTable2.DecodeWithFlag(false));

    }

    /// <summary>
    /// Makes the same kind of host call as the static constructor, but with its own key, and can be
    /// called again at any time.
    /// </summary>
    public static void Reload()

    {

        EmbeddedResources.GetChannelHost().Load(EmbeddedResources.GetResourceStream(), "(L^c_A7]@@", null);

    }

    /// <summary>
    /// first and second are passed in that order inside one argument array. Swapping them changes
    /// the result.
    /// </summary>
    private static string Resolve(string first, string second)

    {

        return (string)EmbeddedResources.GetChannelHost().Invoke(EmbeddedResources.GetResourceStream(), "#@V(OA7]@S", new object[]

        {

            first,

            second

        });

    }

    internal static string GetDefault()

    {

        return (string)EmbeddedResources.GetChannelHost().Invoke(EmbeddedResources.GetResourceStream(), "hdKu(A7]@[", null);

    }

    internal static string Get(string key)

    {

        // The cast assumes the host returns a string or null. Any other type throws
        // InvalidCastException.
        return (string)EmbeddedResources.GetChannelHost().Invoke(EmbeddedResources.GetResourceStream(), "CLL[^A7]A%", new object[]

        {

            key

        });

    }

    internal static string Find(string name)

    {

        return (string)EmbeddedResources.GetChannelHost().Invoke(EmbeddedResources.GetResourceStream(), "@prhVA7]@<", new object[]

        {

            name

        });

    }

    private static void InvokeWithRef(ref StringWrapper value)

    {

        // The ref value is boxed into the array so the host can replace it. The result must then
        // be read back out.
        object[] arguments = new object[] { value };

        ChannelHost host = EmbeddedResources.GetChannelHost();

        System.IO.Stream stream = EmbeddedResources.GetResourceStream();

        try

        {

            host.Load(stream, "&n,6ZA7]@J", arguments);

        }

        finally

        {

            // Copying back in finally means the caller's variable reflects any change the host
            // made before throwing, as well as after success.
            value = (StringWrapper) arguments[0];

        }

    }

    private static void InvokeWithRefs(ref StringWrapper first, ref StringWrapper second)

    {

        object[] arguments = new object[] { first, second };

        ChannelHost host = EmbeddedResources.GetChannelHost();

        System.IO.Stream stream = EmbeddedResources.GetResourceStream();

        try

        {

            host.Load(stream, "P[S$2A7]@Q", arguments);

        }

        finally

        {

            // Both slots are read back even when the host call fails, keeping the two ref
            // arguments in step with the array.
            first = (StringWrapper) arguments[0];

            second = (StringWrapper) arguments[1];

        }

    }

}
