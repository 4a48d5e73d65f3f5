/*
 * While the input field isn't focused, shows a right-aligned text instead of the normal text. That
 * text is the tail of the field's text, as long as the normal text, with a leading ellipsis when
 * the field's text is longer. While the field is focused, the normal text shows instead.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class RightAlighnmentInputField : MonoBehaviour 
{
	InputField field;
	public Text normalText;
	CanvasGroup normalTextCG;
	public Text rightAlignedText;

	void Start()
	{
		this.field = GetComponent<InputField>();
		this.rightAlignedText.text = this.field.text.Substring(this.field.text.Length - normalText.text.Length);
		this.rightAlignedText.gameObject.SetActive(true);
		this.normalText.gameObject.SetActive(false);
	}

	void LateUpdate()
	{
		this.rightAlignedText.gameObject.SetActive(!this.field.isFocused);
		this.normalText.gameObject.SetActive(this.field.isFocused);
		// The ellipsis is used only when the normal text is longer than 3 characters; otherwise
		// the ellipsis would leave no room for content.
		if(this.field.text.Length > this.normalText.text.Length && this.normalText.text.Length > 3)
		{
			// For example, 12 characters of field text and a normal text of 8 give "..." plus the
			// last 5 characters, 8 in all.
			this.rightAlignedText.text = "..." + this.field.text.Substring(this.field.text.Length - normalText.text.Length + 3);
		}
		else
		{
			// This expects the field text to be at least as long as the normal text, which makes
			// the start index zero or more.
			this.rightAlignedText.text = this.field.text.Substring(this.field.text.Length - normalText.text.Length);
		}
	}
}
