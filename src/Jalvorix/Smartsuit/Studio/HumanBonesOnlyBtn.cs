/*
 * Flips the shared only-bones export flag on click and shows its state each frame as a green or
 * white background.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	public class HumanBonesOnlyBtn : MonoBehaviour 
	{
		public Image btnBg;
		void Start () 
		{
		
		}
		
		void Update () 
		{
			btnBg.color = CloneExportOptions.onlyBones ? Colors.Green : Colors.White;
		}

		public void ToggleCloner()
		{
			CloneExportOptions.onlyBones = !CloneExportOptions.onlyBones;
		}
	}
}
