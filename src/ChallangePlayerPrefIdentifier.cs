/// <summary>
/// Identifies the bests of one circuit; equal when key and scene are, so a new identifier finds the
/// stored entry.
/// </summary>
public class ChallangePlayerPrefIdentifier
{
    public readonly ChallangeKey key;
    public readonly ChallangeSceneIndex sceneIndex;

    public ChallangePlayerPrefIdentifier(ChallangeKey key, ChallangeSceneIndex sceneIndex)
    {
        this.key = key;
        this.sceneIndex = sceneIndex;
    }

    public override bool Equals(object obj)
    {
        ChallangePlayerPrefIdentifier other = obj as ChallangePlayerPrefIdentifier;

        return other != null && other.key == key && other.sceneIndex == sceneIndex;
    }

    public override int GetHashCode()
    {
        return (int)key * 1000 + (int)sceneIndex;
    }
}
