/// <summary>
/// A line of status text sent through the messenger.
/// </summary>
public sealed class StatusMessage
{
    public StatusMessage(string text)
    {
        Text = text;
    }

    public string Text { get; }
}
