using System;

/// <summary>
/// One collectable of a collection: its kind, id, icon and whether the player has it.
/// </summary>
[Serializable]
public class CollectablesInfo
{
    public Collectables.CollectableType collectableType;
    public int collectableID;
    public string collectableIconName;
    public bool collected;
}
