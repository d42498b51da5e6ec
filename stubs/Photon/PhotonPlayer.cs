// Stand-in for PUN 1.x's PhotonPlayer: a player known to the in-process Photon server (local or remote).
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    public readonly bool isLocal;

    internal int actorId;
    internal string userIdField;
    internal Room roomField;
    internal int lastViewSubId;
    internal readonly Hashtable customPropertiesField = new Hashtable();
    private string nameField;

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        actorId = actorID;
        nameField = name ?? "";
    }

    // Actor number in the current room (-1 for the local player outside a room). A remote player keeps
    // the number of the room it left.
    public int ID
    {
        get { return actorId; }
    }

    public string name
    {
        get { return nameField; }
    }

    public string userId
    {
        get { return userIdField; }
    }

    public bool isMasterClient
    {
        get { return roomField != null && roomField.masterClientId == actorId; }
    }

    public Hashtable customProperties
    {
        get { return customPropertiesField; }
    }

    // Merges the string-keyed entries (a null value removes the key); every client in the room is told.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        PhotonServer.ApplyPlayerProperties(this, propertiesToSet);
    }

    // The player with that actor number in the local client's room (or the local player), else null.
    public static PhotonPlayer Find(int ID)
    {
        return PhotonServer.FindPlayerInLocalRoom(ID);
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'", ID, name);
    }

    public string ToStringFull()
    {
        return string.Format("#{0:00} '{1}' {2}", ID, name, customPropertiesField.ToStringFull());
    }
}
