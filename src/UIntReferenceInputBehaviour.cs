/*
 * Input-field binding for a uint reference using uint.Parse. Negative or too-large entries leave
 * the value unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIntReferenceInputBehaviour : VariableReferenceInputBehaviour<uint, UIntVariable>
{
    public UIntReference uintReference;

    protected override VariableReference<uint, UIntVariable> VariableReference => uintReference;

    protected override uint FromString(string value)
    {
        return uint.Parse(value);
    }
}
