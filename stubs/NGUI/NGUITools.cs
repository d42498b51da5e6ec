// Stand-in for NGUI 3.x's NGUITools, UICamera (touch position set by the host) and Localization (src/Resources/Localization.txt).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    // A new empty child, on the parent's layer, at the parent's origin.
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        Attach(parent, go);
        return go;
    }

    // A copy of the prefab under the parent, on the parent's layer, with local position, rotation and scale reset.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        go.name = prefab.name;
        Attach(parent, go);
        return go;
    }

    private static void Attach(GameObject parent, GameObject go)
    {
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
    }
}

public class UICamera : MonoBehaviour
{
    // Screen position of the last touch or click; the host sets it when it delivers a touch.
    public static Vector2 lastTouchPosition = Vector2.zero;

    static UICamera()
    {
        Engine.Resetting += () => lastTouchPosition = Vector2.zero;
    }
}

public static class Localization
{
    private static Dictionary<string, string> table;

    static Localization()
    {
        Engine.Resetting += () => table = null;
    }

    // The English text for the key from the "Localization" text asset (lines "key,text"), else the key.
    public static string Get(string key)
    {
        if (key == null)
        {
            return null;
        }
        if (table == null)
        {
            table = Load();
        }
        string value;
        return table.TryGetValue(key, out value) ? value : key;
    }

    private static Dictionary<string, string> Load()
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        TextAsset asset = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
        if (asset == null)
        {
            return result;
        }
        foreach (string rawLine in asset.text.Split('\n'))
        {
            string line = rawLine.TrimEnd('\r');
            int comma = line.IndexOf(',');
            if (comma <= 0)
            {
                continue;
            }
            string key = line.Substring(0, comma).Trim();
            if (key.Length > 0)
            {
                result[key] = line.Substring(comma + 1);
            }
        }
        return result;
    }
}
