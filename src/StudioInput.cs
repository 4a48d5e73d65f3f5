/*
 * GetKey checks a per-frame lock first and then polls every keyboard key mapped to the studio key,
 * so either Shift reads as SPECIAL_KEY; LockKey only affects GetKey calls made later in the same
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads studio keys through their keyboard keys. A locked key reads as held until the frame ends.
/// </summary>
public static class StudioInput
{
    private static readonly List<SpecialKeyMap> keyMap = new List<SpecialKeyMap>
    {
        new SpecialKeyMap { key = KeyCode.LeftShift, studioKey = StudioKey.SPECIAL_KEY },
        new SpecialKeyMap { key = KeyCode.RightShift, studioKey = StudioKey.SPECIAL_KEY },
    };

    private static readonly Dictionary<StudioKey, int> lockedInFrame = new Dictionary<StudioKey, int>();

    public static bool GetKey(StudioKey studioKey)
    {
        int frame;
        // An entry from an earlier frame stays in the dictionary but fails this frame comparison.
        if (lockedInFrame.TryGetValue(studioKey, out frame) && frame == Time.frameCount)
            return true;

        foreach (SpecialKeyMap map in keyMap)
        {
            if (map.studioKey == studioKey && Input.GetKey(map.key))
                return true;
        }
        return false;
    }

    public static void LockKey(StudioKey studioKey)
    {
        lockedInFrame[studioKey] = Time.frameCount;
    }
}
