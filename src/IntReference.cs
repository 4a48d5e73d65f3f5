/*
 * Serializable, non-generic VariableReference subclass that pairs int values with IntVariable
 * assets.
 */
using UnityEngine;

[System.Serializable]
public class IntReference : VariableReference<int, IntVariable>
{

}
