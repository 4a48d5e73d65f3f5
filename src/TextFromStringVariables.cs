using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextFromStringVariables : MonoBehaviour
{
	public StringReference var1;
	public StringReference var2;

	private Text txt;
	
	public string template;

	void Start()
	{
		txt = GetComponent<Text>();
	}

	void LateUpdate()
	{
		//templates are made for 003 so crop it to make a 3 digit code
		string val1 = string.Empty;
		// A null value leaves its slot empty; longer values keep only their first three
		// characters.
		if(var1.Value != null)
		{
			if(var1.Value.Length <= 3)
				val1 = var1.Value;
			else
				val1 = var1.Value.Substring (0, 3);
		}

		string val2 = string.Empty;
		if(var2.Value != null)
		{
			if(var2.Value.Length <= 3)
				val2 = var2.Value;
			else
				val2 = var2.Value.Substring (0, 3);
		}

		//assign the values into the string
		txt.text = string.Format(template, val1, val2);
	}
}
