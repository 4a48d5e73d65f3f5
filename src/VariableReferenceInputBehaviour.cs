/*
 * Base for input fields bound to a typed variable reference. Start requires a reference that has a
 * variable, and switches the reference off its constant. While the field is unfocused, Update
 * shows the current value as text. When editing ends, the value parsed by the subclass's
 * FromString is written back.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public abstract class VariableReferenceInputBehaviour<T, H> : MonoBehaviour where H : Variable<T>
{
    protected abstract VariableReference<T, H> VariableReference
    {
        get;
    }

    InputField inputField;

   protected abstract T FromString(string value);


    private void Start()
    {
        if (VariableReference == null || VariableReference.variable == null)
        {
            Debug.LogError("Missing variable and/or interactionDisabled reference");
            enabled = false;
            return;
        }

        VariableReference.useConstant = false;
        inputField = GetComponent<InputField>();
        inputField.onEndEdit.RemoveAllListeners();
        inputField.onEndEdit.AddListener(OnInputFieldEndEdit);

    }

    private void Update()
    {
        if (!inputField.isFocused)
        {
            inputField.text = VariableReference.Value.ToString();
        }
    }

    private void OnInputFieldEndEdit(string value)
    {
        try
        {
            // A parse exception is swallowed. The value stays as it was, and the next unfocused
            // Update puts its text back into the field.
            VariableReference.Value = FromString(value);
        }
        catch 
        {

        }
    }

    private void OnDestroy()
    {
        if (inputField != null)
        {
            inputField.onEndEdit.RemoveListener(OnInputFieldEndEdit);
        }
    }

}
