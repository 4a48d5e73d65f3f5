/*
 * A button that sets the shared FBX file format to its own value. Each frame it tints its
 * background by comparing that shared format with its own. The constructor defaults are replaced
 * by any colours serialized in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	public partial class FbxVersionBtn : MonoBehaviour 
	{
		public CloneExporter.FBXFileFormat format;
		public Image bgImg;
		public Color selectedColor, nonSelectedColor;

		public FbxVersionBtn()
		{
			selectedColor = Color.green;
			nonSelectedColor = Color.white;
		}

		void Start () 
		{
		}
		
		void Update () 
		{
			bgImg.color = CloneExportOptions.format != format ? nonSelectedColor : selectedColor;
		}

		public void SetFormat()
		{
			CloneExportOptions.format = format;
		}
	}
}
