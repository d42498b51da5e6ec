using UnityEngine;

namespace GaldaRa.Network
{
    /// <summary>
    /// Checks that other players run the same version as this client (NetworkManager.serverVersion).
    /// </summary>
    public static class NetworkVersion
    {
        /// <summary>
        /// Player property holding the version a player plays with.
        /// </summary>
        public const string VERSION_KEY = "version";

        public static void CheckPlayerVersionOf(NetworkPlayer player)
        {
            object version = player.properties[VERSION_KEY];
            string serverVersion = Manager.Instance.networkManager.serverVersion;

            if (version as string != serverVersion)
            {
                Debug.LogWarning("Player " + player.name + " plays version " + (version ?? "none") + ", this client " + serverVersion);
            }
        }
    }
}
