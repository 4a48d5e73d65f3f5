/*
 * Input-field binding for a string reference. The typed text is stored as is, so it never fails to
 * parse.
 */
using UnityEngine;
using UnityEngine.UI;

public class StringReferenceInputBehaviour : VariableReferenceInputBehaviour<string, StringVariable>
{
    public StringReference stringReference;

    protected override VariableReference<string, StringVariable> VariableReference => stringReference;

    protected override string FromString(string value)
    {
        return value;
    }
}
