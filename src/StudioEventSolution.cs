/*
 * Event asset that carries one Solution argument, created from the Studio/Events menu.
 */
using Jalvorix.Studio;
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventSolution.Asset", menuName = "Studio/Events/Solution Event", order = 0)]
public class StudioEventSolution : StudioEventBaseArgs1<Solution> { }
