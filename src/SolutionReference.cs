/*
 * Serializable VariableReference subclass that pairs Solution values with SolutionVariable assets.
 */
using Jalvorix.Studio;

[System.Serializable]
public class SolutionReference : VariableReference<Solution, SolutionVariable>{}
