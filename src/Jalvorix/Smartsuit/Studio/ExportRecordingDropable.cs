/*
 * A drop target that tints its background while an explorer row is being dragged. On a drop, it
 * gathers the files that FindFilesDown finds under each selected row, or under the dragged row
 * when nothing is selected, and appends them to the export panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio
{
	public partial class ExportRecordingDropable : MonoBehaviour, IDropHandler
	{
        public Image bckgndImage;
        public Color normalColor = Color.white, dropColor = Colors.Green;
        public void OnDrop(PointerEventData eventData)
		{
			// A drop with no dragged row does nothing.
			if(ExplorerRow.dragged)
			{
				if(ExplorerRow.possessed.Count > 0)
				{
					List<ExplorerRow> allDropables = new List<ExplorerRow>();
					foreach(ExplorerRow er in ExplorerRow.possessed)
					{
						List<ExplorerRow> thisArmy = new List<ExplorerRow>();
						er.FindFilesDown(er, thisArmy);

						// Skips files already gathered, so overlapping selections, such as a
						// folder and a file inside it, add that file only once.
						foreach(ExplorerRow thisChild in thisArmy) if(!allDropables.Contains(thisChild)) allDropables.Add(thisChild);
					}
					ExportPanel.I.AddExtra(allDropables);
				}
				else
				{
					List<ExplorerRow> listDragged = new List<ExplorerRow>();
					ExplorerRow.dragged.FindFilesDown(ExplorerRow.dragged,listDragged);
					ExportPanel.I.AddExtra(listDragged);
				}
			}
		}

		void Start()
		{

		}

		void Update(){
            // Shows dropColor for as long as any drag is in progress.
            bckgndImage.color = ExplorerRow.dragged == null ? normalColor : dropColor;
		}
	}
}
