using ExitGames.Client.Photon;

namespace GaldaRa.Network
{
    /// <summary>
    /// Wraps a PhotonPlayer. Two wrappers of the same Photon player (same ID) are equal, so fresh
    /// wrappers work as dictionary keys and in list searches.
    /// </summary>
    public class NetworkPlayer
    {
        private const string READY_KEY = "ready";
        private const string SPECTATOR_KEY = "spectator";

        private readonly PhotonPlayer photonPlayer;

        public NetworkPlayer(PhotonPlayer player)
        {
            photonPlayer = player;
        }

        public PhotonPlayer player { get { return photonPlayer; } }

        public int ID { get { return photonPlayer.ID; } }

        public bool isLocal { get { return photonPlayer.isLocal; } }

        public bool isMaster { get { return photonPlayer.isMasterClient; } }

        public string name
        {
            get { return string.IsNullOrEmpty(photonPlayer.name) ? "New Player" : photonPlayer.name; }
        }

        /// <summary>
        /// The Photon user id, the same id that friends are stored and searched by; "none" when the
        /// player has none.
        /// </summary>
        public string UPID
        {
            get { return string.IsNullOrEmpty(photonPlayer.userId) ? "none" : photonPlayer.userId; }
        }

        public Hashtable properties { get { return photonPlayer.customProperties; } }

        public bool isReady
        {
            get { return GetBool(READY_KEY); }
            set { SetBool(READY_KEY, value); }
        }

        public bool isSpectator
        {
            get { return GetBool(SPECTATOR_KEY); }
            set { SetBool(SPECTATOR_KEY, value); }
        }

        public string ToStringFull()
        {
            return photonPlayer.ToStringFull();
        }

        public override bool Equals(object obj)
        {
            NetworkPlayer other = obj as NetworkPlayer;
            return other != null && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID;
        }

        private bool GetBool(string key)
        {
            object value = photonPlayer.customProperties[key];
            return value is bool && (bool)value;
        }

        // Published as a player property, so every client in the room sees it.
        private void SetBool(string key, bool value)
        {
            Hashtable changed = new Hashtable();
            changed[key] = value;
            photonPlayer.SetCustomProperties(changed);
        }
    }
}
