/*
 * Serializable VariableReference subclass that pairs ProjectFile values with ProjectFileVariable
 * assets.
 */
using Jalvorix.Studio;

[System.Serializable]
public class ProjectFileReference : VariableReference<ProjectFile, ProjectFileVariable>{}
