using UnityEngine;

/// <summary>
/// One instance per type: the cached one, else the one in the scene, else a new object with T.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _Instance;

    public static T Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<T>();
                if (_Instance == null)
                {
                    _Instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Never creates an instance; with findInScene false only the cached one counts.
    /// </summary>
    public static bool Exists(bool findInScene = true)
    {
        if (_Instance == null && findInScene)
        {
            _Instance = FindObjectOfType<T>();
        }
        return _Instance != null;
    }

    protected virtual void OnDestroy()
    {
        _Instance = null;
    }
}
