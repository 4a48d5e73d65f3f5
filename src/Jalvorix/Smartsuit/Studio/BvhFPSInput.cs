/*
 * Limits a text field to digits and starts it at "30". While the field isn't empty, it writes the
 * parsed number to the shared BVH frame-rate setting every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	public class BvhFPSInput : MonoBehaviour 
	{
		public InputField input;

		static InputField.OnValidateInput onValidate = (string value, int index , char lastChar)=>{
			string pool = "0123456789";
			// Returning the null character makes Unity's InputField drop the typed character.
			if(pool.IndexOf(lastChar) < 0 ) lastChar = (char)0;
			return lastChar;
		};

		void Start () 
		{
			input.text = "30";
			input.onValidateInput += onValidate;
		}

		void Update()
		{
			if(!string.IsNullOrEmpty(input.text))
			{
				CloneExportOptions.bvhFps = int.Parse(input.text);
			}
		}
	}
}
