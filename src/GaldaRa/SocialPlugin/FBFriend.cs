namespace GaldaRa.SocialPlugin
{
    /// <summary>
    /// A Facebook friend: its id is kept as the friend's UPID.
    /// </summary>
    public class FBFriend
    {
        public string id;
        public string firstName;
    }
}
