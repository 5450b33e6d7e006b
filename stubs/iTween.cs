// Stand-in for iTween: MoveTo eases the object's position over time from a component that removes itself when done.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    float? x, y, z;
    float time = 1f;
    float delay;
    string easeType = "easeOutExpo";
    bool isLocal;
    float elapsed;
    bool started;
    Vector3 from;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.x = Number(args, "x");
        tween.y = Number(args, "y");
        tween.z = Number(args, "z");
        tween.time = Number(args, "time") ?? 1f;
        tween.delay = Number(args, "delay") ?? 0f;
        // Only these keys are read; others, such as speed or oncomplete, are ignored here, where
        // iTween honours them.
        tween.easeType = args.ContainsKey("easetype") ? args["easetype"].ToString() : "easeOutExpo";
        tween.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
        Host.Record("iTween", "MoveTo " + target.name + (tween.x.HasValue ? " x=" + tween.x : "") + (tween.y.HasValue ? " y=" + tween.y : "") + (tween.z.HasValue ? " z=" + tween.z : "") + " time=" + tween.time + " delay=" + tween.delay + " " + tween.easeType + (tween.isLocal ? " local" : ""));
    }

    static float? Number(Hashtable args, string key)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : (float?)null;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        if (!started)
        {
            started = true;
            from = isLocal ? transform.localPosition : transform.position;
        }
        float t = time > 0 ? Math.Min((elapsed - delay) / time, 1f) : 1f;
        float e = t >= 1f ? 1f : Ease(t);
        Vector3 position = isLocal ? transform.localPosition : transform.position;
        if (x.HasValue)
        {
            position.x = from.x + (x.Value - from.x) * e;
        }
        if (y.HasValue)
        {
            position.y = from.y + (y.Value - from.y) * e;
        }
        if (z.HasValue)
        {
            position.z = from.z + (z.Value - from.z) * e;
        }
        if (isLocal)
        {
            transform.localPosition = position;
        }
        else
        {
            transform.position = position;
        }
        if (t >= 1f)
        {
            Destroy(this);
        }
    }

    float Ease(float t)
    {
        switch (easeType)
        {
            case "linear":
                return t;
            case "easeInOutSine":
                return -0.5f * (MathF.Cos(MathF.PI * t) - 1f);
            case "easeOutQuad":
                return -t * (t - 2f);
            case "easeInQuad":
                return t * t;
            // Any other ease name falls back to this exponential ease-out, while iTween gives each
            // of its ease types its own curve.
            default:
                return 1f - MathF.Pow(2f, -10f * t);
        }
    }
}
