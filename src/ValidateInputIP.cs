/*
 * Restricts an input field to digits and dots, turning a typed comma into a dot; it does not check
 * that the result is a well-formed address.
 */
using UnityEngine.UI;
using UnityEngine;

public class ValidateInputIP : MonoBehaviour
{
    public InputField mainInputField;

    public ValidateInputIP()
    {

    }

    // Use this for initialization
    public void Start()
    {
        // The handler ignores the current text and position and judges only the added character.
        mainInputField.onValidateInput += delegate (string input, int charIndex, char addedChar) { return MyValidate(addedChar); };
    }

    private char MyValidate(char charToValidate)
    {
        switch (charToValidate) {
            case '0':
            case '1':
            case '2':
            case '3':
            case '4':
            case '5':
            case '6':
            case '7':
            case '8':
            case '9':
            case '.':
                return charToValidate;
            case ',':
                return '.';
            default:
                // Returning the null character makes the input field drop the character.
                return (char)0;

        }
    }
}
