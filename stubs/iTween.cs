// Stand-in for the iTween tweening library: ValueTo, ScaleTo, MoveTo and Stop. A tween is a component
// on its target, run by the frame loop; callbacks go to the target by SendMessage. Keys ignore case.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutSine,
        easeInOutSine,
        easeOutQuad
    }

    Hashtable args;
    string kind;
    float elapsed;
    Vector3 start;
    Vector3 end;
    bool begun;

    public static Hashtable Hash(params object[] keyValues)
    {
        Hashtable hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < keyValues.Length; i += 2)
        {
            hash[keyValues[i]] = keyValues[i + 1];
        }
        return hash;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Add(target, args, "value");
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Add(target, args, "scale");
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Add(target, args, "position");
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            Destroy(tween);
        }
    }

    static void Add(GameObject target, Hashtable args, string kind)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
        tween.kind = kind;
    }

    float Number(string key)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : 0;
    }

    void Update()
    {
        elapsed += args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"] ? Time.unscaledDeltaTime : Time.deltaTime;
        if (elapsed < Number("delay"))
        {
            return;
        }
        if (!begun)
        {
            begun = true;
            start = kind == "value" ? new Vector3(Number("from"), 0) : kind == "scale" ? transform.localScale : transform.position;
            end = kind == "value" ? new Vector3(Number("to"), 0) : (Vector3)args[kind];
        }
        // A tween without a time key finishes on its first running frame here; iTween's default
        // time is one second.
        float time = Number("time");
        float progress = time <= 0 ? 1 : Mathf.Clamp01((elapsed - Number("delay")) / time);
        // Without an easetype key this stub eases out quadratically; iTween's default ease is
        // easeOutExpo.
        EaseType ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutQuad;
        float eased = ease == EaseType.linear ? progress
            : ease == EaseType.easeOutSine ? Mathf.Sin(progress * Mathf.PI / 2)
            : ease == EaseType.easeInOutSine ? (1 - Mathf.Cos(progress * Mathf.PI)) / 2
            : 1 - (1 - progress) * (1 - progress);
        Vector3 current = Vector3.Lerp(start, end, eased);
        if (kind == "value" && args.ContainsKey("onupdate"))
        {
            gameObject.SendMessage((string)args["onupdate"], current.x);
        }
        else if (kind == "scale")
        {
            transform.localScale = current;
        }
        else if (kind == "position")
        {
            transform.position = current;
        }
        if (progress >= 1)
        {
            Destroy(this);
            if (args.ContainsKey("oncomplete"))
            {
                gameObject.SendMessage((string)args["oncomplete"]);
            }
        }
    }
}
