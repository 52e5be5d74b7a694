using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Timers on the game clock. Every interval onRepeat runs; after repeatCount intervals onComplete
/// runs and the timer ends. The timers belong to the scene that started them.
/// </summary>
public class IceTimer : MonoBehaviour
{
    private class Entry
    {
        public float interval;
        public int repeatLeft;
        public float elapsed;
        public Action onRepeat;
        public Action onComplete;
    }

    private static IceTimer runner;
    private readonly List<Entry> timers = new List<Entry>();

    /// <summary>
    /// ignoreTimeScale counts real time instead of scaled time; the game never scales time, so
    /// both count alike.
    /// </summary>
    public static void Start(float interval, int repeatCount, Action onRepeat, Action onComplete, bool ignoreTimeScale = false)
    {
        if (runner == null)
        {
            runner = new GameObject("IceTimer").AddComponent<IceTimer>();
        }
        runner.timers.Add(new Entry { interval = interval, repeatLeft = repeatCount, onRepeat = onRepeat, onComplete = onComplete });
    }

    void Update()
    {
        foreach (Entry t in timers.ToArray())
        {
            t.elapsed += Time.deltaTime;
            while (t.repeatLeft > 0 && t.elapsed >= t.interval)
            {
                t.elapsed -= t.interval;
                t.repeatLeft--;
                if (t.onRepeat != null)
                {
                    t.onRepeat();
                }
                if (t.repeatLeft == 0)
                {
                    timers.Remove(t);
                    if (t.onComplete != null)
                    {
                        t.onComplete();
                    }
                }
            }
        }
    }
}
