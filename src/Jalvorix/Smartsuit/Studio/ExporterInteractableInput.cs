/*
 * Each frame, enables the attached InputField only when the export panel's format is listed in
 * onFormats.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	public class ExporterInteractableInput : MonoBehaviour 
	{	
		InputField field;
		public List<ExportPanel.ExportFormat> onFormats = new List<ExportPanel.ExportFormat>();
		
		void Start () 
		{
			field = GetComponent<InputField>();
		}
		
		void Update () 
		{
			field.interactable = onFormats.Contains(ExportPanel.I.format);
		}
	}
}
