/// <summary>
/// Carries the loaded user profile through the messenger.
/// </summary>
public sealed class UserContext
{
    private readonly UserProfile user;

    public UserContext(UserProfile user)
    {
        this.user = user;
    }

    public UserProfile GetUser() => user;
}
