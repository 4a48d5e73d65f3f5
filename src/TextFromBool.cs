/*
 * Every frame, including in edit mode, shows textOnTrue or textOnFalse in the Text component
 * according to the bool reference.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode, RequireComponent(typeof(Text))]
public class TextFromBool : MonoBehaviour
{
    public BoolReference reference;

    public string textOnTrue;
    public string textOnFalse;


    private Text txt;

    private void Start()
    {
        txt = GetComponent<Text>();
    }

    void Update()
    {
        txt.text = !reference.Value ? textOnFalse : textOnTrue;
    }
}
