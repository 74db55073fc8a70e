/// <summary>
/// A pair of a key and its value.
/// </summary>
internal sealed class KeyValueEntry : EntryBase
{
    /// <summary>
    /// The key.
    /// </summary>
    private string _key = default!;

    /// <summary>
    /// Gets or sets the key.
    /// </summary>
    /// <value>The key.</value>
    public string Key
    {
        get
        {
            return _key;
        }
        // No null check: the field starts as null despite its type, so Key reads null until set.
        set => _key = value;
    }

    /// <summary>
    /// The value belonging to the key.
    /// </summary>
    private string _value = default!;

    /// <summary>
    /// Gets or sets the value belonging to the key.
    /// </summary>
    /// <value>The value belonging to the key.</value>
    public string Value
    {
        get
        {
            return _value;
        }
        // Same as Key: Value is null until assigned, even though it is typed non-null.
        set => _value = value;
    }
}
