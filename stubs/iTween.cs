// Replacement for the iTween tweening plug-in: a small working replacement written for this
// project, not the vendor's code. Only ValueTo (Vector2 or Color) and RotateBy, as the game calls
// them. A tween is a component on the target GameObject that advances in its Update, frame by
// frame on the engine's clock (Time.deltaTime), and removes itself when done.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum LoopType { none, loop }

    /// <summary>Builds the argument table from key, value pairs (keys ignore case).</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Calls args["onupdate"] on the components of args["onupdatetarget"] each frame with a
    /// value from "from" to "to" (Vector2 or Color), last with "to" itself. A new ValueTo on a
    /// GameObject replaces the one still running there.</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        foreach (iTween old in target.GetComponents<iTween>())
            if (!old.rotate) old.Finish();
        float[] from = Floats(args["from"]), to = Floats(args["to"]);
        double distance = 0;
        for (int i = 0; i < from.Length; i++) distance += (to[i] - from[i]) * (to[i] - from[i]);
        iTween tween = Add(target, args, Math.Sqrt(distance));
        tween.from = from;
        tween.to = to;
        tween.toValue = args["to"];
        tween.updateTarget = args["onupdatetarget"] as GameObject ?? target;
        tween.updateMethod = (string)args["onupdate"];
    }

    /// <summary>Turns the target's transform by "amount" (a Vector3 in whole turns); with looptype
    /// loop it turns without end.</summary>
    public static void RotateBy(GameObject target, Hashtable args)
    {
        float[] amount = Floats(args["amount"]);
        double turns = Math.Sqrt(amount[0] * amount[0] + amount[1] * amount[1] + amount[2] * amount[2]);
        iTween tween = Add(target, args, turns * 360);
        tween.rotate = true;
        tween.degrees = (float)(turns * 360);
        if (turns > 0)
            tween.axis = new Vector3((float)(amount[0] / turns), (float)(amount[1] / turns), (float)(amount[2] / turns));
        tween.loop = args.ContainsKey("looptype") && (LoopType)args["looptype"] == LoopType.loop;
    }

    static iTween Add(GameObject target, Hashtable args, double distance)
    {
        iTween tween = target.AddComponent<iTween>();
        if (args.ContainsKey("time")) tween.duration = Convert.ToSingle(args["time"]);
        else if (args.ContainsKey("speed")) tween.duration = (float)(distance / Convert.ToSingle(args["speed"]));
        tween.ease = args.ContainsKey("easetype") ? (string)args["easetype"] : "linear";
        return tween;
    }

    static float[] Floats(object value)
    {
        if (value is Vector2 v2) return new[] { v2.x, v2.y };
        if (value is Vector3 v3) return new[] { v3.x, v3.y, v3.z };
        if (value is Color c) return new[] { c.r, c.g, c.b, c.a };
        throw new ArgumentException("iTween stand-in: unsupported value " + value);
    }

    float duration, elapsed, done, degrees;
    string ease, updateMethod;
    bool rotate, loop, finished;
    float[] from, to;
    object toValue;
    Vector3 axis;
    GameObject updateTarget;

    float Eased(float t)
    {
        switch (ease.ToLowerInvariant())
        {
            case "easeinexpo": return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
            case "easeinsine": return 1 - (float)Math.Cos(t * Math.PI / 2);
            default: return t;
        }
    }

    void Update()
    {
        if (finished) return;
        elapsed += Time.deltaTime;
        float t = duration > 0 ? elapsed / duration : 1f;
        if (t > 0.9999f) t = 1f; // frames of 0.02 s add up with float error: 1.9 s is 95 frames
        if (rotate)
        {
            float now = Eased(t);
            transform.Rotate(axis, (now - done) * degrees);
            done = now;
            if (t < 1) return;
            if (loop && duration > 0) { elapsed -= duration; done = 0; return; }
        }
        else if (t < 1)
        {
            float e = Eased(t);
            float[] v = new float[from.Length];
            for (int i = 0; i < v.Length; i++) v[i] = from[i] + (to[i] - from[i]) * e;
            CallUpdate(v.Length == 2 ? (object)new Vector2(v[0], v[1]) : new Color(v[0], v[1], v[2], v[3]));
            return;
        }
        else CallUpdate(toValue);
        Finish();
    }

    void Finish()
    {
        finished = true;
        Destroy(this);
    }

    /// <summary>Calls the named method, whatever its access, on every component of the update
    /// target that has one taking this value.</summary>
    void CallUpdate(object value)
    {
        foreach (MonoBehaviour component in updateTarget.GetComponents<MonoBehaviour>())
            for (Type type = component.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(updateMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, new[] { value.GetType() }, null);
                if (method == null) continue;
                method.Invoke(component, new[] { value });
                break;
            }
    }
}
