/*
 * Serializable bone map holding three joint Transforms for each finger entry.
 */
using System;
using UnityEngine;

[Serializable]
public class HandFingerMap {
    [Serializable]
    public class FingerMap {
        public Transform Proximal;
        public Transform Medial;
        public Transform Distal;
    }

    public FingerMap[] fingers;
}
