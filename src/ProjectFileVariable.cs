/*
 * Variable asset that holds a ProjectFile, created from the Studio/Variables/Project File menu.
 */
using Jalvorix;
using Jalvorix.Studio;
using UnityEngine;


[CreateAssetMenu(fileName = "ProjectFileVariable.Asset", menuName = "Studio/Variables/Project File", order = 0)]
public class ProjectFileVariable : Variable<ProjectFile>{}
