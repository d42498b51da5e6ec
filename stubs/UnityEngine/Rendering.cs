// Stand-in for the Unity engine (UnityEngine): cameras and their math, lights, renderers and materials, Screen, and GUI calls that draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 here, unlike Unity, which reports the current window size; Camera's
        /// pixelRect, aspect and screen conversions all follow from these values.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public sealed class Camera : Behaviour
    {
        public int cullingMask = -1;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return (int)(Screen.height * rect.height); } }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); }
        }

        public float aspect
        {
            get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; }
        }

        // Half the visible height at the given view depth.
        private float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : near - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
    }

    public enum LightType
    {
        Directional = 1,
        Point = 2
    }

    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Point;
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static Shader Find(string name)
        {
            // A new shader is returned for any name and never null, unlike Unity, whose Find gives
            // null when no shader of that name is found.
            Shader s = new Shader();
            s.name = name;
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id))
            {
                id = ids.Count;
                ids[name] = id;
            }
            return id;
        }
    }

    // Holds its shader properties by name.
    public class Material : Object
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }

        public void CopyPropertiesFromMaterial(Material source)
        {
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
        }

        internal override Object CloneAsset()
        {
            Material copy = (Material)base.CloneAsset();
            copy.CopyPropertiesFromMaterial(this);
            return copy;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public float GetFloat(string propertyName)
        {
            float f;
            return floats.TryGetValue(propertyName, out f) ? f : 0f;
        }

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            return colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public void SetColor(string propertyName, Color value)
        {
            colors[propertyName] = value;
        }
    }

    public class Renderer : Component
    {
        private Material materialValue;

        // The renderer's material, made on first use.
        public Material material
        {
            get
            {
                if (materialValue == null)
                {
                    materialValue = new Material(Shader.Find("Default-Diffuse"));
                }
                return materialValue;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public static class Debug
    {
        private static void Write(string prefix, object message)
        {
            string line = prefix + (message == null ? "Null" : message.ToString());
            Engine.log.Add(line);
            Console.WriteLine(line);
        }

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Error: ", exception);
        }

        /// <summary>
        /// Both draw methods do nothing here, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
        {
        }
    }

    public enum FontStyle
    {
        Bold = 1
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
            normal = new GUIStyleState();
        }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }

        public string name { get; set; } = "";
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public GUIStyleState normal { get; set; }
    }

    public class ScriptableObject : Object
    {
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
    }

    // Immediate-mode layout calls; nothing is drawn.
    public static class GUILayout
    {
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void EndVertical()
        {
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
        }
    }
}
