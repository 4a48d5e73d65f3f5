/*
 * Copies the string reference into the Text component every frame, including in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode, RequireComponent(typeof(Text))]
public class TextFromString : MonoBehaviour
{
    public StringReference reference;

    private Text txt;

    private void Start()
    {
        txt = GetComponent<Text>();
    }

    void Update()
    {
        txt.text = reference.Value;
    }
}
