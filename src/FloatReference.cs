/*
 * Serializable, non-generic VariableReference subclass that pairs float values with FloatVariable
 * assets.
 */
using UnityEngine;

[System.Serializable]
public class FloatReference : VariableReference<float, FloatVariable>
{

}
