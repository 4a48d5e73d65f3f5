/*
 * Event asset that carries two arguments, a Solution and then a ProjectFile, although its menu and
 * file name say Project File.
 */
using Jalvorix.Studio;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "StudioEventProjectFile.Asset", menuName = "Studio/Events/Project File Event", order = 0)]
public class StudioEventSolutionProject : StudioEventBaseArgs2<Solution, ProjectFile> { }
