/*
 * Builds the rich-text message for a recording tooltip, naming each enabled live filter in its own
 * colour. The panel is shown only when filters are active and advanced playback is off.
 * ShowPanelIfNecessary rewrites contentText even when it leaves the panel hidden, and HidePanel
 * just deactivates it.
 */
using System.Linq;
using System.Text;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Studio;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class NewRecordingTooltip : StudioBehavior
    {
        public Text contentText;
        public string beforeFiltersContent;
        public string afterFiltersContent;

        public void ShowPanelIfNecessary()
        {
            if (LiveFiltersManager.I.ActiveFiltersCount > 0 && !GetSetting<bool>(SolutionSettingsManager.Setting.studio_advanced_playback))
            {
                gameObject.SetActive(true);
            }

            var stringBuilder = new StringBuilder();
            stringBuilder.Append(beforeFiltersContent);
            for (int i = 0; i < LiveFiltersManager.I.FilterStructs.Length; i++)
            {
                if (LiveFiltersManager.I.IsFilterEnabled(i))
                {
                    var color = LiveFiltersManager.I.GetFilterColor(i);
                    // Each channel is scaled to 0–255 and written as hex, then padded to two
                    // digits so the tag stays #RRGGBBAA. For example, 0.5 gives byte 127, which is
                    // "7F", and 0.04 gives byte 10, which is "A" and becomes "0A".
                    string r = ((byte)(color.r * 255)).ToString("X");
                    if (r.Length == 1)
                        r = "0" + r;
                    string g = ((byte)(color.g * 255)).ToString("X");
                    if (g.Length == 1)
                        g = "0" + g;
                    string b = ((byte)(color.b * 255)).ToString("X");
                    if (b.Length == 1)
                        b = "0" + b;
                    stringBuilder.Append("<color=#").Append(r).Append(g).Append(b).Append("FF>")
                        .Append(LiveFiltersManager.I.FilterStructs[i].Title).Append("</color>").Append(" and ");
                }
            }

            // This cuts the last four characters of the final " and " separator, so its leading
            // space stays in front of afterFiltersContent.
            stringBuilder.Length -= 4;
            stringBuilder.Append(afterFiltersContent);

            contentText.text = stringBuilder.ToString();
        }

        public void HidePanel() { gameObject.SetActive(false); }

        void Start() { base.Start(); }

    }

}
