// Stand-in for the Unity engine: AnimationCurve and Keyframe (UnityEngine math).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Keys made from (time, value) have flat tangents, as in Unity.
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        readonly List<Keyframe> list = new List<Keyframe>();

        public Keyframe[] keys { get { return list.ToArray(); } }
        public int length { get { return list.Count; } }

        // Keeps keys sorted by time; -1 when a key already sits at that time.
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < list.Count && list[i].time < key.time) i++;
            if (i < list.Count && list[i].time == key.time) return -1;
            list.Insert(i, key);
            return i;
        }

        // A key already at the new time keeps the moved key at its old time, as Unity does.
        public int MoveKey(int index, Keyframe key)
        {
            Keyframe old = list[index];
            list.RemoveAt(index);
            if (list.Exists(k => k.time == key.time)) key.time = old.time;
            return AddKey(key);
        }

        public void RemoveKey(int index) { list.RemoveAt(index); }

        // Clamped outside the keys; between two keys a cubic Hermite segment with their flat tangents.
        public float Evaluate(float time)
        {
            if (list.Count == 0) return 0f;
            if (time <= list[0].time) return list[0].value;
            Keyframe last = list[list.Count - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (list[i].time < time) i++;
            Keyframe k0 = list[i - 1], k1 = list[i];
            float t = (time - k0.time) / (k1.time - k0.time);
            return k0.value + (k1.value - k0.value) * t * t * (3f - 2f * t);
        }
    }
}
