/*
 * Binds a dropdown to the shared FBX file version. The dropdown index is the enum's integer value
 * and is refreshed from the shared setting each frame. The dropdown is interactable only for
 * formats listed in onFormats.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	public class ExportVersionBtn : MonoBehaviour 
	{
		StudioDropdown input;
		public List<ExportPanel.ExportFormat> onFormats = new List<ExportPanel.ExportFormat>();
		
		void Start () 
		{
			input = GetComponent<StudioDropdown>();
			input.value = (int)CloneExportOptions.version;
		}
		
		void Update () 
		{
			input.interactable = onFormats.Contains(ExportPanel.I.format);
			input.value = (int)CloneExportOptions.version;
		}

		public void SelectVersion()
		{
			// Casts the index straight to the enum, so the dropdown entries must match its order.
			CloneExportOptions.version = (CloneExporter.FBXFileVersion)input.value;
			Debug.Log("Selecting version : " + CloneExportOptions.version + " - " + input.value);
		}
	}
}
