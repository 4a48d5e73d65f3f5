/*
 * Time-sorted list of keys that evaluates either as a step function or through a Unity
 * AnimationCurve rebuilt from the keys on every evaluation.
 */
using UnityEngine;
using System.Collections.Generic;
public partial struct StudioCurve
{
    public StudioCurve(bool isWholeKeys, Color pColor)
    {
        keys = new List<BezierFrame>();
        wholeKeys = isWholeKeys;
        bezierCurve = new AnimationCurve();
        color = pColor;
    }

    public int length { get { return keys.Count; } }

    public void Clear()
    {
        keys.Clear();
    }

    public void RemoveKey(int index)
    {
        keys.RemoveAt(index);
    }

    public void Add(BezierFrame f)
    {
        // Inserts before the first key with a strictly later time, so a duplicate time lands after
        // the existing keys; adding 1 to keys 0,1,2 puts it at index 2.
        for (int i = 0; i < keys.Count; i++)
        {
            if (f.time < keys[i].time)
            {
                keys.Insert(i, f);
                return;
            }
        }

        keys.Add(f);
    }

    public void Add(Keyframe f)
    {
        for (int i = 0; i < keys.Count; i++)
        {
            if (f.time < keys[i].time)
            {
                // Only time and value are copied; the other BezierFrame fields keep their
                // defaults.
                keys.Insert(i, new BezierFrame { time = f.time, value = f.value });
                return;
            }
        }

        keys.Add(new BezierFrame { time = f.time, value = f.value });
    }

    private void RefreshBezierCurve()
    {
        if (bezierCurve == null)
        {
            bezierCurve = new AnimationCurve();
        }

        // Reuses curve keys by index with MoveKey, adds any extra keys, then trims surplus keys
        // from the end.
        for (int i = 0; i < keys.Count; i++)
        {
            if (bezierCurve.length > i)
            {
                bezierCurve.MoveKey(i, keys[i].ToKeyFrame());
                continue;
            }
            bezierCurve.AddKey(keys[i].ToKeyFrame());
        }
        for (int i = bezierCurve.keys.Length - 1; i >= keys.Count; i--)
        {
            bezierCurve.RemoveKey(i);
        }
    }

    public float Evaluate(float time)
    {
        if (wholeKeys) // Discrete evaluate, never in between
        {
            if (keys.Count == 0)
            {
                // An empty curve evaluates to 1.
                return 1;
            }

            if (keys.Count == 1)
            {
                BezierFrame fone = keys[0];
                return fone.value;
            }

            // Walks back to the last key strictly before time; with keys (0,5) and (2,7), time 2
            // gives 5 and time 0 gives 1.
            for (int i = keys.Count - 1; i>=0; i--)
            {
                BezierFrame f = keys[i];
                if (f.time < time)
                {
                    return keys[i].value;
                }
            }

            return 1;
        }
        RefreshBezierCurve();
        return bezierCurve.Evaluate(time);
    }

    public StudioCurve Clone()
    {
        // The key list is copied but the AnimationCurve instance is shared, so evaluating either
        // copy in curve mode rebuilds that shared curve from its own keys.
        StudioCurve cl = new StudioCurve
        {
            bezierCurve = this.bezierCurve,
            color = this.color,
            keys = new List<BezierFrame>(this.keys),
            wholeKeys = this.wholeKeys
        };
        return cl;
    }
}
