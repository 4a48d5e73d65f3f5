/*
 * Concrete subclass of UnityEvent<bool>, so a bool event can be serialized and shown in the
 * inspector.
 */
using UnityEngine.Events;
using UnityEngine;

[System.Serializable]
public class TutorialBoolEvent : UnityEvent<bool>
{
}
