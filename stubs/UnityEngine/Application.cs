// Stand-in for the Unity engine (UnityEngine): Application and scene loading, Resources, TextAsset, PlayerPrefs in memory, and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // Destroys the scene objects, then loads the scene.
        public static void LoadLevel(string name)
        {
            // This stub destroys the old scene and builds the new one at once, whereas Unity
            // finishes the load in the next frame.
            foreach (GameObject go in Engine.gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && go.InScene)
                {
                    Engine.DestroyNow(go);
                }
            }
            LoadLevelAdditive(name);
        }

        // Creates the scene's root GameObject (named after the scene) and runs the host's builder under it.
        public static void LoadLevelAdditive(string name)
        {
            GameObject root = new GameObject(name);
            Action<GameObject> build = Engine.FindScene(name);
            if (build != null)
            {
                build(root);
            }
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            // This stub builds the scene before returning, unlike Unity, which loads it in the
            // background.
            LoadLevelAdditive(name);
            return new AsyncOperation(Time.frameCount + 1);
        }
    }

    public class TextAsset : Object
    {
        private string content = "";

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            content = text ?? "";
        }

        public string text
        {
            get { return content; }
        }

        public override string ToString()
        {
            return content;
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object asset = Engine.FindPrefab(path);
            if (asset != null)
            {
                return asset;
            }
            // Only .txt files load as TextAssets in this stub, whereas Unity also imports
            // extensions such as .json, .xml and .bytes.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (File.Exists(file))
            {
                TextAsset text = new TextAsset(File.ReadAllText(file));
                text.name = Path.GetFileName(path);
                return text;
            }
            return null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // This stub unloads nothing, unlike Unity, which frees assets that are no longer
            // referenced.
            return new AsyncOperation(Time.frameCount);
        }
    }

    // Kept in memory for the run; a value of another type reads as the default.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value ?? "";
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute
    {
    }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }
}
