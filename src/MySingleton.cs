using UnityEngine;

/// <summary>
/// Gives the live instance of T: the one in the scene, or a new one on its own GameObject named
/// after T when the scene has none.
/// </summary>
public class MySingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance
    {
        get
        {
            T instance = FindObjectOfType<T>();
            if (instance == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }
}
