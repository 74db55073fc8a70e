/// <summary>
/// Plain holder; the getters return the stored array and holder instances themselves.
/// </summary>
internal sealed class AppConfig
{
	/// <summary>
	/// Each field stays null until its setter runs, and no setter checks its value.
	/// </summary>
	private string _primaryText;

	private string _secondaryText;

	private string[] _tags;

	private StringWrapper _holder;

	public string GetPrimaryText()
	{
		return _primaryText;
	}

	public void SetPrimaryText(string value)
	{
		_primaryText = value;
	}

	public string GetSecondaryText()
	{
		return _secondaryText;
	}

	public void SetSecondaryText(string value)
	{
		_secondaryText = value;
	}

	public string[] GetTags()
	{
		return _tags;
	}

	/// <summary>
	/// Keeps the caller's array itself, so later edits the caller makes to that array show up
	/// through GetTags.
	/// </summary>
	public void SetTags(string[] value)
	{
		_tags = value;
	}

	public StringWrapper GetHolder()
	{
		return _holder;
	}

	/// <summary>
	/// As with SetTags, the given instance is stored as is and null is accepted, so GetHolder can
	/// return null.
	/// </summary>
	public void SetHolder(StringWrapper value)
	{
		_holder = value;
	}
}
