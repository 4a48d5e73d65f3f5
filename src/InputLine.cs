/*
 * Shows the input field's background image only while the field has focus. Every frame it sets the
 * image's alpha to 1 or 0 and leaves the colour channels unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputLine : MonoBehaviour
{
    public GameObject line;

    public InputField field;

    public Image img;

    private void Start()
    {
        field = GetComponentInChildren<InputField>();
        line = transform.Find("line").gameObject;
        img = field.GetComponent<Image>();
    }
 
    // Update is called once per frame
    void Update()
    {
        if (field.isFocused)
        {
            img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
        }
        else
        {
            img.color = new Color(img.color.r, img.color.g, img.color.b, 0);
        }
    }
}
