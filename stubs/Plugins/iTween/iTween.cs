// Stand-in for the iTween plug-in: ScaleTo and ValueTo tweens run by an iTween component on the target, advancing with Time.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutQuad
    }

    string mKind;
    Vector3 mFrom;
    Vector3 mTo;
    float mTime;
    EaseType mEase;
    float mElapsed;
    string mOnUpdate;
    string mOnComplete;
    GameObject mOnCompleteTarget;

    /// <summary>Scales the object's localScale from its current value to args["scale"] (a Vector3) over args["time"] seconds.</summary>
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "scale", target.transform.localScale, (Vector3)args["scale"]);
    }

    /// <summary>Runs a float from args["from"] to args["to"] over args["time"] seconds, sending each step's value to args["onupdate"].</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "value", new Vector3(Convert.ToSingle(args["from"]), 0f, 0f), new Vector3(Convert.ToSingle(args["to"]), 0f, 0f));
    }

    // A new tween of the same kind on the object replaces the running one, which stops where it is.
    static void Launch(GameObject target, Hashtable args, string kind, Vector3 from, Vector3 to)
    {
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (running.mKind == kind)
            {
                running.mKind = null;
                Destroy(running);
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.mKind = kind;
        tween.mFrom = from;
        tween.mTo = to;
        tween.mTime = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.mEase = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
        tween.mOnUpdate = args["onupdate"] as string;
        tween.mOnComplete = args["oncomplete"] as string;
        tween.mOnCompleteTarget = (args["oncompletetarget"] as GameObject) ?? target;
    }

    void Update()
    {
        if (mKind == null)
        {
            return;
        }
        mElapsed += Time.deltaTime;
        float t = mTime > 0f ? Mathf.Clamp01(mElapsed / mTime) : 1f;
        float eased = mEase == EaseType.easeOutQuad ? -t * (t - 2f) : t;
        Vector3 value = t >= 1f ? mTo : mFrom + (mTo - mFrom) * eased;
        if (mKind == "scale")
        {
            transform.localScale = value;
        }
        if (mOnUpdate != null)
        {
            gameObject.SendMessage(mOnUpdate, mKind == "value" ? (object)value.x : value, SendMessageOptions.DontRequireReceiver);
        }
        if (t >= 1f)
        {
            mKind = null;
            if (mOnComplete != null && mOnCompleteTarget != null)
            {
                mOnCompleteTarget.SendMessage(mOnComplete, null, SendMessageOptions.DontRequireReceiver);
            }
            Destroy(this);
        }
    }
}
