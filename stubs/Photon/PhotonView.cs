// Stand-in for PUN 1.x's PhotonView, Photon.MonoBehaviour, PhotonStream and PhotonMessageInfo.
using System.Collections.Generic;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return PhotonView.Get(this); }
        }

        // PUN 1.x's alias of photonView (it hides Unity 4's Component.networkView).
        public PhotonView networkView
        {
            get { return photonView; }
        }
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    // Set in the inspector for scene views; given by PhotonNetwork.Instantiate (owner's actor ID * 1000 + n).
    [SerializeField]
    private int viewIdField;

    // Actor ID of the owner; 0 for a scene view (owned by the master client).
    public int ownerId;

    // The component whose OnPhotonSerializeView is called.
    public Component observed;

    public int viewID
    {
        get { return viewIdField; }
        set { viewIdField = value; }
    }

    public bool isSceneView
    {
        get { return viewIdField / 1000 == 0; }
    }

    public new PhotonPlayer owner
    {
        get { return PhotonPlayer.Find(ownerId); }
    }

    public bool isMine
    {
        get
        {
            if (ownerId == 0)
            {
                return PhotonNetwork.isMasterClient;
            }
            return ownerId == PhotonNetwork.player.ID;
        }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonServer.SendLocalRpc(this, methodName, parameters);
    }

    public static PhotonView Get(Component component)
    {
        return component == null ? null : component.GetComponent<PhotonView>();
    }

}

// The values one view writes (local owner) or reads (a remote owner's state) in OnPhotonSerializeView.
public class PhotonStream
{
    private readonly bool write;
    private readonly List<object> data;
    private int currentItem;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting
    {
        get { return write; }
    }

    public int Count
    {
        get { return data.Count; }
    }

    public object ReceiveNext()
    {
        if (write)
        {
            Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        if (currentItem >= data.Count)
        {
            Debug.LogError("Error: you attempted to read past the end of the stream (" + data.Count + " items).");
            return null;
        }
        return data[currentItem++];
    }

    public void SendNext(object obj)
    {
        if (!write)
        {
            Debug.LogError("Error: you cannot write/send to this stream that you are reading!");
            return;
        }
        data.Add(obj);
    }

    public object[] ToArray()
    {
        return data.ToArray();
    }
}

public class PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    private readonly double timeField;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp)
    {
        sender = player;
        timeField = timestamp;
    }

    public double timestamp
    {
        get { return timeField; }
    }
}
