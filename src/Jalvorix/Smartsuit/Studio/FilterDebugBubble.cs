/*
 * Rebuilds a debug text every frame from RawPlayback.currentMetaFile, listing each of its filters
 * by title followed by that filter's debug message. When no meta file is loaded it shows a
 * placeholder line instead, and the whole text is replaced on each Update.
 */
using System.Linq;
using System.Text;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class FilterDebugBubble : MonoBehaviour
    {
        public Text bubble;
        public Filter filter;

        void Update()
        {
            var builder = new StringBuilder();
            if (RawPlayback.currentMetaFile != null)
            {
                foreach (var filter in RawPlayback.currentMetaFile.filters)
                {
                    builder.Append("\nFilter: ").Append(filter.Title).Append("\n");
                    builder.Append(filter.GetDebugMessage());
                    builder.Append("\n\n");
                }
            }
            else
            {
                builder.Append("No meta file or no recording");
            }
            bubble.text = builder.ToString();
        }
    }
}
