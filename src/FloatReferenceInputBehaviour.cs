/*
 * Input-field binding for a float reference. The text is parsed with float.Parse, and text that
 * fails to parse leaves the value unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatReferenceInputBehaviour : VariableReferenceInputBehaviour<float, FloatVariable>
{
    public FloatReference floatReference;

    protected override VariableReference<float, FloatVariable> VariableReference => floatReference;

    protected override float FromString(string value)
    {
        return float.Parse(value);
    }
}
