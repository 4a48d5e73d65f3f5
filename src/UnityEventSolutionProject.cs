/*
 * Serializable UnityEvent that takes a Solution and a ProjectFile, in the same order as
 * StudioEventSolutionProject.
 */
using System;
using Jalvorix.Studio;
using UnityEngine;

[Serializable]
public class UnityEventSolutionProject : UnityEngine.Events.UnityEvent<Jalvorix.Studio.Solution, Jalvorix.Studio.ProjectFile> { }
