using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The keys are the curve; bezierCurve is only a cache rebuilt from them, so it is not saved.
/// </summary>
[Serializable]
public partial struct StudioCurve
{
    public List<BezierFrame> keys;
    public bool wholeKeys;
    public Color color;
    AnimationCurve bezierCurve;
}
