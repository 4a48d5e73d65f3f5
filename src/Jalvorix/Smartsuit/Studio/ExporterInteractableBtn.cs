/*
 * Each frame, makes the attached Selectable interactable only when the export panel's format is in
 * onFormats. An empty list leaves it disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	[RequireComponent(typeof(Selectable))]
	public class ExporterInteractableBtn : MonoBehaviour 
	{
		Selectable btn;
		public List<ExportPanel.ExportFormat> onFormats = new List<ExportPanel.ExportFormat>();
		
		void Start () 
		{
			btn = GetComponent<Selectable>();
		}
		
		void Update () 
		{
			btn.interactable = onFormats.Contains(ExportPanel.I.format);
		}
	}
}
