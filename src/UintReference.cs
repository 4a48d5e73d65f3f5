/*
 * Serializable, non-generic VariableReference subclass that pairs uint values with UIntVariable
 * assets.
 */
using UnityEngine;

[System.Serializable]
public class UIntReference : VariableReference<uint, UIntVariable>
{

}
