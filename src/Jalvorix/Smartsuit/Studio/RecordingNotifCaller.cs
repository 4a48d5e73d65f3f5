/*
 * Shows a left-side notification holding a flushed recording's path relative to the current
 * solution, unless the explorer panel is open, and cancels those notifications once the explorer
 * panel appears.
 */
using Jalvorix.Studio;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    public class RecordingNotifCaller : MonoBehaviour {
        public SolutionReference currentSolution;
        List<Notification> notifs = new List<Notification>();
        public float ttl = 6;
        public int maxLettersInNotif = 68;

        public void OnFlush( RecInfo file ) {

            Debug.Log("Will display notification left.....");
            if(!ExplorerPanel.I.Showing) {
                StringBuilder sb = new StringBuilder();
                // The extra 1 drops the separator after the solution path.
                string path = file.fullpath.Substring(currentSolution.Value.path.Length + 1);
                sb.Append("\"");

                if(path.Length > maxLettersInNotif) {
                    // Keeps the last maxLettersInNotif - 4 characters so that, with the
                    // four-character "... " prefix, the text is maxLettersInNotif long: a
                    // 100-character path with 68 gives Substring(36), 64 characters.
                    path = path.Substring((path.Length - maxLettersInNotif) + 4);
                    sb.Append("... ");
                }

                sb.Append(path);

                sb.Append("\"");

                Debug.Log("Showing notification left...");
                notifs.Add(NotificationManagerLeft.IL.ShowNotification(new NotificationOptions(sb.ToString(), ttl)));
            }
        }

        private void Update() {
            if(notifs.Count > 0 && ExplorerPanel.I.Showing) {
                foreach(Notification n in notifs) {
                    // Skips notifications that were already destroyed.
                    if(n)
                        n.Cancel(true);
                }
                notifs.Clear();
            }
        }
    }
}
