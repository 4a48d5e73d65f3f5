/*
 * Serializable pairing of a Unity key code with a StudioKey value.
 */
using UnityEngine;

[System.Serializable]
public class SpecialKeyMap
{
    public KeyCode key;
    public StudioKey studioKey;
}
