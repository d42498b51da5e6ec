namespace GaldaRa.Network
{
    /// <summary>
    /// Raised by NetworkFriends after the friends' online status is updated.
    /// </summary>
    public delegate void OnRefreshFriendListDelegate();
}
