/*
 * Variable asset that holds a Solution, created from the Studio/Variables/Solution menu.
 */
using Jalvorix;
using Jalvorix.Studio;
using UnityEngine;


[CreateAssetMenu(fileName = "SolutionVariable.Asset", menuName = "Studio/Variables/Solution", order = 0)]
public class SolutionVariable : Variable<Solution>{}
