using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses copies of prefabs: Spawn takes a recycled copy or makes a new one, Recycle puts a copy
/// back. Objects the pool did not make are destroyed on Recycle.
/// </summary>
public static class ObjectPool
{
    private static readonly Dictionary<GameObject, List<GameObject>> Recycled = new Dictionary<GameObject, List<GameObject>>();
    private static readonly Dictionary<GameObject, GameObject> Prefabs = new Dictionary<GameObject, GameObject>();

    public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 localPosition = default(Vector3))
    {
        GameObject obj = null;
        List<GameObject> recycled;
        if (Recycled.TryGetValue(prefab, out recycled))
        {
            // Copies destroyed meanwhile (with their scene) are skipped.
            while (obj == null && recycled.Count > 0)
            {
                obj = recycled[recycled.Count - 1];
                recycled.RemoveLast();
            }
        }

        if (obj == null)
        {
            obj = Object.Instantiate(prefab, parent);
            Prefabs[obj] = prefab;
        }
        else
        {
            obj.transform.SetParent(parent);
        }
        obj.transform.localPosition = localPosition;
        obj.SetActive(true);
        return obj;
    }

    public static void Recycle(this GameObject obj)
    {
        GameObject prefab;
        if (!Prefabs.TryGetValue(obj, out prefab))
        {
            Object.Destroy(obj);
            return;
        }

        obj.SetActive(false);
        List<GameObject> recycled;
        if (!Recycled.TryGetValue(prefab, out recycled))
        {
            Recycled[prefab] = recycled = new List<GameObject>();
        }
        if (!recycled.Contains(obj))
        {
            recycled.Add(obj);
        }
    }

    public static void Recycle(this Component component)
    {
        component.gameObject.Recycle();
    }
}
