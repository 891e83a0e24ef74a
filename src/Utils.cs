/*
 * Static helpers and extension methods: random picks from lists, enums and percent chances, list
 * shortcuts, and local-position setters that change one axis and keep the other two.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// A random element, or default when the list is empty.
    /// </summary>
    public static T Random<T>(this List<T> list)
    {
        // The int overload of Range excludes its maximum, so the index runs from 0 to Count - 1.
        return list.Count == 0 ? default(T) : list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static T Random<T>() where T : struct, Enum
    {
        T[] values = (T[])Enum.GetValues(typeof(T));
        return values[UnityEngine.Random.Range(0, values.Length)];
    }

    /// <summary>
    /// True with the given chance in percent.
    /// </summary>
    public static bool Random(float percent)
    {
        // Because value lies in [0, 1], a percent of 25 is true on about a quarter of calls, 0 is
        // never true, and 100 is almost always true.
        return UnityEngine.Random.value * 100f < percent;
    }

    public static int Sign(int value)
    {
        return Math.Sign(value);
    }

    public static bool Empty<T>(this List<T> list)
    {
        return list.Count == 0;
    }

    public static T First<T>(this List<T> list)
    {
        // An empty list gives default rather than an exception.
        return list.Count == 0 ? default(T) : list[0];
    }

    public static void RemoveFirst<T>(this List<T> list)
    {
        // An empty list throws ArgumentOutOfRangeException here, unlike First.
        list.RemoveAt(0);
    }

    public static void RemoveLast<T>(this List<T> list)
    {
        list.RemoveAt(list.Count - 1);
    }

    public static void SetLocalPositionX(this Transform transform, float x)
    {
        Vector3 position = transform.localPosition;
        transform.localPosition = new Vector3(x, position.y, position.z);
    }

    public static void SetLocalPositionY(this Transform transform, float y)
    {
        Vector3 position = transform.localPosition;
        transform.localPosition = new Vector3(position.x, y, position.z);
    }
}
