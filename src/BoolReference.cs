/*
 * Serializable, non-generic VariableReference subclass that pairs bool values with BoolVariable
 * assets.
 */
using UnityEngine;

[System.Serializable]
public class BoolReference : VariableReference<bool, BoolVariable>
{

}
