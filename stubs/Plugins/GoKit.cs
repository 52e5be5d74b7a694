// Stand-in for the GoKit tween plug-in: tweens run on the engine's frames, interpolate their
// properties with the chosen ease and fire their completion handlers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Imitates part of the GoKit tween library. Go.to queues a GoTween on one Go object that is
/// created on first use and kept across scene loads. Go's Update steps the queued tweens by the
/// frame time. On its first step, a tween records the start value of each configured property,
/// reading the named property or field by reflection. It then writes the eased value of each
/// property back on every step and calls the completion handlers once the tween has run its full
/// duration.
/// </summary>
public enum GoEaseType { Linear, BackIn, BounceOut, ElasticOut, ExpoIn, ExpoOut }

public enum GoShakeType { Position }

public class AbstractGoTween
{
    internal Action<AbstractGoTween> onComplete;
    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete) { this.onComplete += onComplete; }
}

public class GoTween : AbstractGoTween
{
    internal readonly object target;
    readonly float duration;
    readonly GoTweenConfig config;
    float elapsed;
    bool begun;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
        onComplete = config.complete;
    }

    /// <summary>Advances the tween; true once it has finished.</summary>
    internal bool Step(float dt)
    {
        if (!begun)
        {
            begun = true;
            foreach (GoTweenConfig.Property p in config.properties) p.Begin(target);
        }
        elapsed += dt;
        float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
        float e = Ease(config.ease, t);
        foreach (GoTweenConfig.Property p in config.properties) p.Apply(target, e, t);
        if (t < 1) return false;
        if (onComplete != null) onComplete(this);
        return true;
    }

    static float Ease(GoEaseType type, float t)
    {
        switch (type)
        {
            case GoEaseType.BackIn: return t * t * (2.70158f * t - 1.70158f);
            case GoEaseType.ExpoIn: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
            case GoEaseType.ExpoOut: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
            case GoEaseType.ElasticOut:
                if (t <= 0 || t >= 1) return t;
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3) + 1);
            case GoEaseType.BounceOut:
                if (t < 1 / 2.75f) return 7.5625f * t * t;
                if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
            default: return t;
        }
    }
}

public class GoTweenConfig
{
    internal readonly List<Property> properties = new List<Property>();
    internal GoEaseType ease = GoEaseType.Linear;
    internal Action<AbstractGoTween> complete;

    /// <summary>A tweened member: a Transform property or any field or property of the target.</summary>
    internal class Property
    {
        public string member;
        public object end;
        public bool relative;
        public bool shake;
        object start;

        MemberInfo Member(object target)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return (MemberInfo)target.GetType().GetProperty(member, all) ?? target.GetType().GetField(member, all);
        }

        object Get(object target)
        {
            MemberInfo m = Member(target);
            return m is PropertyInfo ? ((PropertyInfo)m).GetValue(target) : ((FieldInfo)m).GetValue(target);
        }

        void Set(object target, object v)
        {
            MemberInfo m = Member(target);
            if (m is PropertyInfo) ((PropertyInfo)m).SetValue(target, v); else ((FieldInfo)m).SetValue(target, v);
        }

        public void Begin(object target) { start = Get(target); }

        public void Apply(object target, float e, float t)
        {
            if (start is float)
            {
                float a = (float)start, b = Convert.ToSingle(end);
                Set(target, a + ((relative ? a + b : b) - a) * e);
            }
            else if (start is Vector3 && shake)
            {
                Vector3 amount = (Vector3)end * (1 - t);
                Vector3 r = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
                Set(target, t >= 1 ? (Vector3)start : (Vector3)start + Vector3.Scale(r, amount));
            }
            else if (start is Vector3)
            {
                Vector3 a = (Vector3)start, b = relative ? a + (Vector3)end : (Vector3)end;
                Set(target, Vector3.LerpUnclamped(a, b, e));
            }
            else
            {
                Quaternion a = (Quaternion)start, b = (Quaternion)end;
                Set(target, t >= 1 ? b : Quaternion.Lerp(a, b, e));
            }
        }
    }

    GoTweenConfig Add(string member, object end, bool relative, bool shake = false)
    {
        properties.Add(new Property { member = member, end = end, relative = relative, shake = shake });
        return this;
    }

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false) { return Add("position", endValue, isRelative); }
    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) { return Add("localPosition", endValue, isRelative); }
    public GoTweenConfig eulerAngles(Vector3 endValue, bool isRelative = false) { return Add("eulerAngles", endValue, isRelative); }
    public GoTweenConfig localEulerAngles(Vector3 endValue, bool isRelative = false) { return Add("localEulerAngles", endValue, isRelative); }
    public GoTweenConfig localRotation(Quaternion endValue, bool isRelative = false) { return Add("localRotation", endValue, isRelative); }
    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) { return Add("localScale", endValue, isRelative); }
    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }

    /// <summary>Shakes the position by up to shakeMagnitude, dying away over the tween.</summary>
    public GoTweenConfig shake(Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frameMod = 1, bool useLocalProperties = false)
    {
        // This stub ignores shakeType and frameMod. It always shakes the position and takes a new
        // random offset on every frame, whereas GoKit can also shake scale or rotation, and with
        // frameMod it applies a new offset only on every frameMod-th frame.
        return Add(useLocalProperties ? "localPosition" : "position", shakeMagnitude, false, true);
    }

    public GoTweenConfig setEaseType(GoEaseType easeType) { ease = easeType; return this; }
    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { complete += onComplete; return this; }
}

/// <summary>Runs the tweens each frame; the object it lives on is kept across scene loads.</summary>
public class Go : MonoBehaviour
{
    static Go instance;
    readonly List<GoTween> tweens = new List<GoTween>();

    static Go Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("GoKit").AddComponent<Go>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config);
        Instance.tweens.Add(tween);
        return tween;
    }

    public static void killAllTweensWithTarget(object target) { Instance.tweens.RemoveAll(t => t.target == target); }

    void Update()
    {
        foreach (GoTween t in tweens.ToArray())
        {
            if (!tweens.Contains(t)) continue;
            UnityEngine.Object o = t.target as UnityEngine.Object;
            if (!ReferenceEquals(o, null) && o == null) { tweens.Remove(t); continue; }
            if (t.Step(Time.deltaTime)) tweens.Remove(t);
        }
    }
}

public static class GoKitTweenExtensions
{
    public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
    }

    public static GoTween positionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().position(endValue, isRelative));
    }

    public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().localPosition(endValue, isRelative));
    }

    public static GoTween eulerAnglesTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().eulerAngles(endValue, isRelative));
    }

    public static GoTween localEulerAnglesTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().localEulerAngles(endValue, isRelative));
    }
}
