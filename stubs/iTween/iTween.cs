// Stands in for iTween: each tween is a component on its object that moves its value over the frames of the loop
// and calls its onupdate/oncomplete methods by name on their targets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart,
        easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo,
        easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce,
        easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
    }

    enum LoopType { none, loop, pingPong }

    static readonly List<iTween> tweens = new List<iTween>();

    Hashtable args;
    string type, method;
    float time, delay, runningTime;
    EaseType easeType;
    LoopType loopType;
    bool started, reverse, isLocal;
    Vector3 from, to;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        // An odd last argument is silently dropped here, whereas iTween logs an error for an odd
        // count and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i].ToString().ToLower()] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotate", "by"); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }
    public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, "shake", "rotation"); }

    public static void StopByName(string name)
    {
        foreach (var tween in tweens.ToArray())
            if (tween && (string)tween.args["name"] == name) Stop(tween);
    }

    static void Stop(iTween tween)
    {
        tweens.Remove(tween);
        Destroy(tween);
    }

    static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        var tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.type = type;
        tween.method = method;
        // At launch only time, delay, islocal, easetype and looptype are read. iTween also honours
        // keys such as speed, ignoretimescale and onstart, which this stub ignores.
        tween.time = Float("time", 1f, args);
        tween.delay = Float("delay", 0f, args);
        tween.isLocal = args["islocal"] is bool && (bool)args["islocal"];
        var ease = args["easetype"];
        tween.easeType = ease is EaseType ? (EaseType)ease : ease is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true) : EaseType.easeOutExpo;
        var loop = args["looptype"];
        tween.loopType = loop == null ? LoopType.none : (LoopType)Enum.Parse(typeof(LoopType), loop.ToString(), true);
        tweens.Add(tween);
    }

    static float Float(string key, float fallback, Hashtable args) { return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback; }

    void Update()
    {
        if (delay > 0f)
        {
            delay -= Time.deltaTime;
            return;
        }
        if (!started) Begin();
        runningTime += Time.deltaTime;
        float percentage = time <= 0f ? 1f : Mathf.Clamp01(runningTime / time);
        var value = Apply(reverse ? 1f - percentage : percentage);
        CallBack("onupdate", type == "value" ? value : args["onupdateparams"]);
        if (percentage < 1f) return;
        CallBack("oncomplete", args["oncompleteparams"]);
        runningTime = 0f;
        if (loopType == LoopType.pingPong) reverse = !reverse;
        if (loopType == LoopType.none) Stop(this);
    }

    void OnDestroy() { tweens.Remove(this); }

    // A newer tween of the same kind on the object takes over from the older ones.
    void Begin()
    {
        started = true;
        if (type != "value")
            foreach (var other in tweens.Where(t => t != this && t && t.gameObject == gameObject && t.type == type && t.started).ToArray())
                Stop(other);
        var t = transform;
        switch (type)
        {
            case "move": from = isLocal ? t.localPosition : t.position; break;
            case "scale": from = t.localScale; break;
            case "rotate": case "shake": from = isLocal ? t.localEulerAngles : t.eulerAngles; break;
            case "value": from = new Vector3(Float("from", 0f, args), 0, 0); to = new Vector3(Float("to", 0f, args), 0, 0); return;
        }
        var amount = new Vector3(Float("x", 0f, args), Float("y", 0f, args), Float("z", 0f, args));
        if (type == "shake") to = amount;
        else if (method == "by") to = from + (type == "rotate" ? amount * 360f : amount);
        else if (type == "rotate" && args["rotation"] is Vector3) to = (Vector3)args["rotation"];
        else to = new Vector3(Float("x", from.x, args), Float("y", from.y, args), Float("z", from.z, args));
    }

    object Apply(float percentage)
    {
        float e = Ease(easeType, percentage);
        var t = transform;
        switch (type)
        {
            case "move":
                var position = from + (to - from) * e;
                if (isLocal) t.localPosition = position; else t.position = position;
                break;
            case "scale": t.localScale = from + (to - from) * e; break;
            case "rotate":
                var euler = method == "by" ? from + (to - from) * e : new Vector3(Mathf.LerpAngle(from.x, to.x, e), Mathf.LerpAngle(from.y, to.y, e), Mathf.LerpAngle(from.z, to.z, e));
                if (isLocal) t.localEulerAngles = euler; else t.eulerAngles = euler;
                break;
            case "shake":
                float left = 1f - percentage;
                var shake = from + new Vector3(UnityEngine.Random.Range(-to.x, to.x), UnityEngine.Random.Range(-to.y, to.y), UnityEngine.Random.Range(-to.z, to.z)) * left;
                if (isLocal) t.localEulerAngles = shake; else t.eulerAngles = shake;
                break;
            case "value": return from.x + (to.x - from.x) * e;
        }
        return null;
    }

    void CallBack(string key, object value)
    {
        var name = args[key] as string;
        if (name == null) return;
        var target = args[key + "target"] as GameObject ?? gameObject;
        if (target) target.SendMessage(name, value, SendMessageOptions.DontRequireReceiver);
    }

    static float Ease(EaseType ease, float t)
    {
        // punch is eased as a straight line here, whereas iTween has its own punch curve.
        if (ease == EaseType.linear || ease == EaseType.punch) return t;
        if (ease == EaseType.spring) return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
        var name = ease.ToString();
        if (name.StartsWith("easeInOut")) return t < 0.5f ? In(name.Substring(9), 2f * t) / 2f : 1f - In(name.Substring(9), 2f - 2f * t) / 2f;
        if (name.StartsWith("easeOut")) return 1f - In(name.Substring(7), 1f - t);
        return In(name.Substring(6), t);
    }

    // The ease-in curve of each family; ease-out and ease-in-out are its mirror images.
    static float In(string family, float t)
    {
        switch (family)
        {
            case "Quad": return t * t;
            case "Cubic": return t * t * t;
            case "Quart": return t * t * t * t;
            case "Quint": return t * t * t * t * t;
            case "Sine": return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case "Expo": return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case "Circ": return 1f - Mathf.Sqrt(1f - t * t);
            case "Back": return t * t * (2.70158f * t - 1.70158f);
            case "Elastic": return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
            default: return 1f - BounceOut(1f - t);
        }
    }

    static float BounceOut(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}
