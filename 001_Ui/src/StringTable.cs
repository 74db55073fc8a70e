internal sealed class StringTable

{

    private static dje_qNFEHA8CE3M6YFJSYS27NV3PK3DM5ZGZZF3YFU3ETQ4UTW9UQBN2Q_ejd current;

    public static readonly dje_qNFEHA8CE3M6YFJSYS27NV3PK3DM5ZGZZF3YFU3ETQ4UTW9UQBN2Q_ejd Default;

    public static readonly string Source;

    internal static readonly dje_qNFEHA8CE3M6YFJSYS27NV3PK3DM5ZGZZF3YFU3ETQ4UTW9UQBN2Q_ejd Primary;

    internal static readonly dje_qNFEHA8CE3M6YFJSYS27NV3PK3DM5ZGZZF3YFU3ETQ4UTW9UQBN2Q_ejd Secondary;

    /// <summary>
    /// Runs once, before the first use of any static member, so the fields are set up before Get or
    /// Find can be called.
    /// </summary>
    static StringTable()

    {

        EmbeddedResources.dje_z844CS5W5P48376WRPGW9HD9Y5UCEV5PMB8DCJSHP9FBNHRLQX89JU9JR8LLQ_ejd().dje_zKUSPG7S4T4BK7QUTJ66CTXGPB6VBA3NCHA_ejd(EmbeddedResources.GetResourceStream(), "b$eahA7]@s", null);

    }

    /// <summary>
    /// Makes the same kind of host call as the static constructor, but with its own key, and can be
    /// called again at any time.
    /// </summary>
    public static void Reload()

    {

        EmbeddedResources.dje_z844CS5W5P48376WRPGW9HD9Y5UCEV5PMB8DCJSHP9FBNHRLQX89JU9JR8LLQ_ejd().dje_zKUSPG7S4T4BK7QUTJ66CTXGPB6VBA3NCHA_ejd(EmbeddedResources.GetResourceStream(), "(L^c_A7]@@", null);

    }

    /// <summary>
    /// first and second are passed in that order inside one argument array. Swapping them changes
    /// the result.
    /// </summary>
    private static string Resolve(string first, string second)

    {

        return (string)EmbeddedResources.dje_z844CS5W5P48376WRPGW9HD9Y5UCEV5PMB8DCJSHP9FBNHRLQX89JU9JR8LLQ_ejd().dje_z4Q2LGT3GPT3LVVGT8P8LT22CF8WQ_ejd(EmbeddedResources.GetResourceStream(), "#@V(OA7]@S", new object[]

        {

            first,

            second

        });

    }

    internal static string GetDefault()

    {

        return (string)EmbeddedResources.dje_z844CS5W5P48376WRPGW9HD9Y5UCEV5PMB8DCJSHP9FBNHRLQX89JU9JR8LLQ_ejd().dje_z4Q2LGT3GPT3LVVGT8P8LT22CF8WQ_ejd(EmbeddedResources.GetResourceStream(), "hdKu(A7]@[", null);

    }

    internal static string Get(string key)

    {

        // The cast assumes the host returns a string or null. Any other type throws
        // InvalidCastException.
        return (string)EmbeddedResources.dje_z844CS5W5P48376WRPGW9HD9Y5UCEV5PMB8DCJSHP9FBNHRLQX89JU9JR8LLQ_ejd().dje_z4Q2LGT3GPT3LVVGT8P8LT22CF8WQ_ejd(EmbeddedResources.GetResourceStream(), "CLL[^A7]A%", new object[]

        {

            key

        });

    }

    internal static string Find(string name)

    {

        return (string)EmbeddedResources.dje_z844CS5W5P48376WRPGW9HD9Y5UCEV5PMB8DCJSHP9FBNHRLQX89JU9JR8LLQ_ejd().dje_z4Q2LGT3GPT3LVVGT8P8LT22CF8WQ_ejd(EmbeddedResources.GetResourceStream(), "@prhVA7]@<", new object[]

        {

            name

        });

    }

    private static void InvokeWithRef(ref dje_qNFEHA8CE3M6YFJSYS27NV3PK3DM5ZGZZF3YFU3ETQ4UTW9UQBN2Q_ejd value)

    {

        // The ref value is boxed into the array so the host can replace it. The result must then
        // be read back out.
        object[] arguments = new object[] { value };

        ChannelHost host = EmbeddedResources.dje_z844CS5W5P48376WRPGW9HD9Y5UCEV5PMB8DCJSHP9FBNHRLQX89JU9JR8LLQ_ejd();

        System.IO.Stream stream = EmbeddedResources.GetResourceStream();

        try

        {

            host.dje_zKUSPG7S4T4BK7QUTJ66CTXGPB6VBA3NCHA_ejd(stream, "&n,6ZA7]@J", arguments);

        }

        finally

        {

            // Copying back in finally means the caller's variable reflects any change the host
            // made before throwing, as well as after success.
            value = (dje_qNFEHA8CE3M6YFJSYS27NV3PK3DM5ZGZZF3YFU3ETQ4UTW9UQBN2Q_ejd) arguments[0];

        }

    }

    private static void InvokeWithRefs(ref dje_qNFEHA8CE3M6YFJSYS27NV3PK3DM5ZGZZF3YFU3ETQ4UTW9UQBN2Q_ejd first, ref dje_qNFEHA8CE3M6YFJSYS27NV3PK3DM5ZGZZF3YFU3ETQ4UTW9UQBN2Q_ejd second)

    {

        object[] arguments = new object[] { first, second };

        ChannelHost host = EmbeddedResources.dje_z844CS5W5P48376WRPGW9HD9Y5UCEV5PMB8DCJSHP9FBNHRLQX89JU9JR8LLQ_ejd();

        System.IO.Stream stream = EmbeddedResources.GetResourceStream();

        try

        {

            host.dje_zKUSPG7S4T4BK7QUTJ66CTXGPB6VBA3NCHA_ejd(stream, "P[S$2A7]@Q", arguments);

        }

        finally

        {

            // Both slots are read back even when the host call fails, keeping the two ref
            // arguments in step with the array.
            first = (dje_qNFEHA8CE3M6YFJSYS27NV3PK3DM5ZGZZF3YFU3ETQ4UTW9UQBN2Q_ejd) arguments[0];

            second = (dje_qNFEHA8CE3M6YFJSYS27NV3PK3DM5ZGZZF3YFU3ETQ4UTW9UQBN2Q_ejd) arguments[1];

        }

    }

}
