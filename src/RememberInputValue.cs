/*
 * Start fills inputfield from the PlayerPrefs key stringname, or from initialvalue when the key is
 * absent; SaveMem stores a string under that key for the next run.
 */
using UnityEngine;

public class RememberInputValue : MonoBehaviour
{
    public UnityEngine.UI.InputField inputfield;
    public string stringname = "a-string";
    public string initialvalue = "default";
    // Start is called before the first frame update
    void Start()
    {
        inputfield.text = PlayerPrefs.GetString(stringname , initialvalue);
    }

    public void SaveMem(string input)
    {
        PlayerPrefs.SetString(stringname,input);
    }
}
