// Stand-in for the LeanTween tweening plug-in: tweens advance every frame, driven by a hidden
// behaviour on a DontDestroyOnLoad object made on first use.
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    static readonly List<LTDescr> Tweens = new List<LTDescr>();
    static Runner Driver;

    /// <summary>
    /// Moves the object's local Y from where it is now to the given value.
    /// </summary>
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Add(new LTDescr(gameObject, true, gameObject.transform.localPosition.y, to, time));
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(new LTDescr(gameObject, false, from, to, time));
    }

    static LTDescr Add(LTDescr tween)
    {
        if (Driver == null)
        {
            var driverObject = new GameObject("LeanTween");
            Object.DontDestroyOnLoad(driverObject);
            Driver = driverObject.AddComponent<Runner>();
        }
        Tweens.Add(tween);
        return tween;
    }

    class Runner : MonoBehaviour
    {
        void Update()
        {
            foreach (var tween in Tweens.ToArray())
            {
                if (tween.Step(Time.deltaTime))
                {
                    Tweens.Remove(tween);
                }
            }
        }
    }
}
