/*
 * Event asset with no arguments, derived from StudioEventBaseArgs0 and created from the
 * Studio/Events menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEvent.Asset", menuName = "Studio/Events/Studio Event", order = 0)]
public class StudioEvent : StudioEventBaseArgs0{}
