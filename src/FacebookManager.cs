// Stands in for the Facebook service: there is no Facebook here, so nobody is logged in.

/// <summary>
/// The player's Facebook session.
/// </summary>
public class FacebookManager
{
    public bool isLoggedIn = false;
}
