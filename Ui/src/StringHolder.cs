/// <summary>
/// Holds one mutable string; no check is made on what is stored.
/// </summary>
public sealed class StringHolder
{
	private string _text;

	public string GetText()
	{
		return _text;
	}

	public void SetText(string value)
	{
		_text = value;
	}
}
