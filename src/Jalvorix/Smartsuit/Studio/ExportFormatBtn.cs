/*
 * A button that sets the export panel's format to its own. Each frame it tints its background with
 * selectedColor when that shared format matches its own and with nonSelectedColor otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{	
	public partial class ExportFormatBtn : MonoBehaviour 
	{
		public ExportPanel.ExportFormat format;
		public Image bgImg;
		public Color selectedColor, nonSelectedColor;

		/// <summary>
		/// These defaults are set in the constructor; values serialized in the inspector replace
		/// them.
		/// </summary>
		public ExportFormatBtn()
		{
			selectedColor = Color.green;
			nonSelectedColor = Color.white;
		}

		void Start () 
		{
		}
		
		void Update () 
		{
			bgImg.color = ExportPanel.I.format != format ? nonSelectedColor : selectedColor;
		}

		public void ToggleFormat()
		{
			ExportPanel.I.format = format;
		}
	}
}
