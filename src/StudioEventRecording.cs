/*
 * Event asset that carries one RecInfo argument, created from the Studio/Events menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventRecording.Asset", menuName = "Studio/Events/Recording Event", order = 0)]
public class StudioEventRecording : StudioEventBaseArgs1<RecInfo>{}
