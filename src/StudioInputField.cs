/*
 * InputField subclass that adds nothing beyond calling the base constructor.
 */
using UnityEngine;
using UnityEngine.UI;

public class StudioInputField : InputField
{
    public StudioInputField() : base()
    {

    }
}
