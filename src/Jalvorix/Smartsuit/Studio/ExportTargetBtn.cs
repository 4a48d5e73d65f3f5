/*
 * Binds a dropdown to the shared skeleton target. The dropdown index is the enum's integer value
 * and is rewritten from the shared setting each frame. The dropdown is interactable only while the
 * panel's format is listed in onFormats.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	public class ExportTargetBtn : MonoBehaviour 
	{
		StudioDropdown input;
		public List<ExportPanel.ExportFormat> onFormats = new List<ExportPanel.ExportFormat>();
		
		void Start () 
		{
			input = GetComponent<StudioDropdown>();
			input.value = (int)CloneExportOptions.skeletonTarget;
		}
		
		void Update () 
		{
			input.interactable = onFormats.Contains(ExportPanel.I.format);
			input.value = (int)CloneExportOptions.skeletonTarget;
		}

		public void SelectVersion()
		{
			// Casts the index straight to the enum, so the dropdown entries must follow the enum's
			// order.
			CloneExportOptions.skeletonTarget = (SkeletonTarget)input.value;
			Debug.Log("Selecting skeleton : " + CloneExportOptions.skeletonTarget + " - " + input.value);
		}
	}
}
