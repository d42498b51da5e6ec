using UnityEngine;

namespace GaldaRa.Network
{
    /// <summary>
    /// Base of the network components: reaches the PhotonView on the same GameObject.
    /// </summary>
    public class NetworkBehaviour : MonoBehaviour
    {
        private PhotonView view;

        private PhotonView View
        {
            get
            {
                if (view == null)
                    view = GetComponent<PhotonView>();
                return view;
            }
        }

        /// <summary>
        /// The component the PhotonView serializes (OnPhotonSerializeView).
        /// </summary>
        public Component observed
        {
            get { return View != null ? View.observed : null; }
            set
            {
                if (View != null)
                    View.observed = value;
            }
        }

        public bool isMine { get { return View != null && View.isMine; } }

        public int viewID { get { return View != null ? View.viewID : 0; } }

        protected virtual void Awake()
        {
        }
    }
}
