/*
 * Drives the export toolbar button. Each frame it enables the button only when a loaded recording
 * has more than two frames, and tints the background green while cloning is on. Export opens the
 * export panel with the current recording's explorer row, when one is found. OpenFbxFolder shows
 * the data folder.
 */
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Jalvorix.Smartsuit.Studio
{
    public class ExportBtn : MonoBehaviour
    {
        public Button btn;
        public Image bgImg;

        void Update()
        {
            // A null recording, or one of 0, 1 or 2 frames, leaves the button disabled.
            btn.interactable = RawPlayback.currentRecording != null && RawPlayback.currentRecording.FramesCount > 2;
            bgImg.color = CloneExportOptions._Cloning ? Colors.Green : Color.white;
        }

        public void OpenFbxFolder()
        {
            // explorer.exe exists only on Windows, so on other systems the path is only logged.
            if (!System.OperatingSystem.IsWindows()) { Debug.Log("Folder: " + getFbxPath()); return; }
            Process.Start("explorer.exe", getFbxPath());
        }

        public string getFbxPath()
        {
            return CrossPlatform.DataPath;
        }

        public void Export()
        {
            Debug.Log("Clicked!!");

            List<ExplorerRow> rs = new List<ExplorerRow>();
            if (RawPlayback.currentRecording != null)
            {
                ExplorerRow row = ExplorerRow.GetRow(RawPlayback.currentRecording.fullpath);
                // Unity's object truth test means a missing or destroyed row is skipped, so the
                // panel can open with an empty list.
                if (row)
                {
                    rs.Add(row);
                }
            }

            // Placement 2: the panel is pinned beside the toolbar.
            ExportPanel.I.ShowPanel(rs, 2);
        }

    }
}
