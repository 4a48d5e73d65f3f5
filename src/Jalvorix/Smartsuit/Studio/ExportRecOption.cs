/*
 * One row of the export list. It holds an explorer row and an optional region, and it shows the
 * recording path relative to the solution's recordings folder with ".srec" removed and "_" plus
 * the region name added when a region is set. Its Export method gets a recording ready to be
 * cloned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio
{
	public class ExportRecOption : MonoBehaviour
	{
		public SolutionReference currentSolution;
		public Toggle toggle;
		public Text fileTxt;
		ExplorerRow imagine;
		public RecRegion region;
		
		/// <summary>
		/// ExportPanel reads this value to decide which rows to export and to count them.
		/// </summary>
		public bool Checked{get{return this.toggle.isOn;}}

		public void Init(ExplorerRow imagine, RecRegion region)
		{
			this.imagine = imagine;
			this.region = region;
		}

		void Start()
		{
			// A row that never received Init hides itself. Hiding it also stops Update, which
			// would otherwise read a null row.
			if(this.imagine == null) {
				gameObject.SetActive(false);
				return;
			}
			string path = CrossPlatform.RelativePath(this.imagine.fullpath, this.currentSolution.Value.recordingsPath);
			// Removes the last five characters, the length of ".srec". For example, takes/run.srec
			// with region Jump shows takes/run_Jump.
			path = path.Substring(0, path.Length - ".srec".Length);
			if(this.region == null)
			{
				fileTxt.text = path;
			}
			else
			{
				fileTxt.text = path + "_" + region.name;
			}
		}

		/// <summary>
		/// Recomputes the label every frame, so changes to the solution path show up straight away.
		/// </summary>
		public void Update()
		{
			string path = CrossPlatform.RelativePath(this.imagine.fullpath, this.currentSolution.Value.recordingsPath);
			path = path.Substring(0, path.Length - ".srec".Length);
			if(this.region == null)
			{
				fileTxt.text = path;
			}
			else
			{
				fileTxt.text = path + "_" + region.name;
			}
		}

		public void ToggleImagine(bool value)
		{
			Debug.Log("Should export this file.");
		}

		/// <summary>
		/// Loads the recording, sets the shared playback region, and makes sure an output folder
		/// exists under the export folder that mirrors the recording's parent folder.
		/// </summary>
		public void Export()
		{
			imagine.LoadRecording(false);
			RawPlayback.region = this.region;
			
			string path = CrossPlatform.Path(new string[]{CloneExportOptions.filename, CrossPlatform.ParentFolder(this.imagine.RelativePath)});
			if(!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
		}

		public string GetFullName()
		{
			// Replaces every ".srec" occurrence with ".fbx", whatever export format is selected.
			return CrossPlatform.Path(new string[]{ CloneExportOptions.filename, this.imagine.RelativePath.Replace(".srec", ".fbx") });

		}
	}
}
