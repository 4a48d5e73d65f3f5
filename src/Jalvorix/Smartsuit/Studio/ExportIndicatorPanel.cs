using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio
{
	public class ExportIndicatorPanel : StudioPanel 
	{
		public Text indicatorTxt;
		private float lastStatrtTime = -1;

		new void Start () 
		{
			base.Start();
			HidePanel();
		}

		/// <summary>
		/// Skips hiding when the export finishes in the same frame it started, so a one-frame
		/// export does not cancel its own ShowPanel.
		/// </summary>
		void OnFinishExport()
		{
			if(lastStatrtTime != Time.time) HidePanel();
		}

		void OnStartExport()
		{
			lastStatrtTime = Time.time;
			ShowPanel();
		}

		void Update() 
		{
			if(CloneExportOptions._Cloning) indicatorTxt.text = "Exporting " + (ExportPanel.I._exportIndexNormalized+1) + " / " + ExportPanel.I._totalFilesNormalized;
			else indicatorTxt.text = "Processing filters";
		}

		/// <summary>
		/// Visibility follows cloning or preprocessing state. Update is called right after showing
		/// so the first visible frame has current text.
		/// </summary>
		protected override void LateUpdateAnyway()
		{
			if(CloneExportOptions._Cloning  || FilteredActorPreprocessor.I.Preprocessing)
			{
				if(!gameObject.activeSelf)
				{
					ShowPanel();
					Update();
				}
			}
			else
			{
				if(gameObject.activeSelf)
				{
					HidePanel();
				}
			}
		}

		/// <summary>
		/// Files are written only when the take's loop ends, so stopping the cloning before that writes
		/// nothing; the rows left in the export panel are not started.
		/// </summary>
		public void CancelExport()
		{
			if(!CloneExportOptions._Cloning) return;
			CloneExportOptions._Cloning = false;
			foreach(CloneActor clone in CloneActor.clones) clone.CancelCloning();
			RawPlayback.StopS();
			RawPlayback.PlaybackSpeedS = 1;
			ShowNotification(new NotificationOptions("Export cancelled: nothing was written.", 4, false));
		}
	}
}
