/*
 * Serializable hand pose: three joint rotations for each of five named fingers, plus a character
 * name that defaults to "default".
 */
using System;
using UnityEngine;

[Serializable]
public class HandPose {
    [Serializable]
    public class Finger
    {
        public Quaternion Proximal;
        public Quaternion Medial;
        public Quaternion Distal;
    }

    public Finger Thumb;
    public Finger IndexFinger;
    public Finger MiddelFinger;
    public Finger RingFinger;
    public Finger Pinky;
    public string characterName = "default";
}
