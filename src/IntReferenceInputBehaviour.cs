/*
 * Input-field binding for an int reference using int.Parse. A non-integer or out-of-range entry
 * leaves the value unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntReferenceInputBehaviour : VariableReferenceInputBehaviour<int, IntVariable>
{
    public IntReference intReference;
    
    protected override VariableReference<int, IntVariable> VariableReference => intReference;

    protected override int FromString(string value)
    {
        return int.Parse(value);
    }
}
