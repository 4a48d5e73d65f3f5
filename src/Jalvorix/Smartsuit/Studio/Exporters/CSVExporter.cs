/*
 * Buffers the rig as CSV text in memory and writes it to disk on Export. Clone writes a header
 * row, each AddKeys writes one data row of world position and rotation per bone, and Export saves
 * the whole buffer; both rows walk the same HierarchyEnumerator, so columns line up only while the
 * hierarchy and ignoreBones stay unchanged between calls.
 */
using System.IO;
using System.Text;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Exporters
{
    public class CSVExporter : IExporter
    {
        Personality targetPersonality;
        private StringBuilder buffer = new StringBuilder();
        /// <summary>
        /// Invariant culture keeps a dot as the decimal mark, so a comma from the user's locale
        /// cannot split one value into two columns.
        /// </summary>
        static string I(float v) => v.ToString(System.Globalization.CultureInfo.InvariantCulture);

        public CSVExporter(Personality personality)
        {
            this.targetPersonality = personality;
        }

        public void AddKeys(float time)
        {
            // Time is shifted by -100, e.g. 100.25 becomes 0.25.
            buffer.Append(I(time + -100)).Append(",");
            foreach (var trans in new HierarchyEnumerator(targetPersonality.transform, targetPersonality.ignoreBones))
            {
                buffer.Append(I(trans.position.x)).Append(",");
                buffer.Append(I(trans.position.y)).Append(",");
                buffer.Append(I(trans.position.z)).Append(",");
                buffer.Append(I(trans.rotation.x)).Append(",");
                buffer.Append(I(trans.rotation.y)).Append(",");
                buffer.Append(I(trans.rotation.z)).Append(",");
                buffer.Append(I(trans.rotation.w)).Append(",");
            }
            // Drops the trailing comma left by the last value.
            buffer.Length -= 1;
            buffer.Append("\n");
        }

        public void AddKeysTPose(float time)
        {
        }

        public void Clone()
        {
            // Clone must run before the first AddKeys for the header to come first.
            buffer.Append("Timestamp,");
            foreach (var trans in new HierarchyEnumerator(targetPersonality.transform, targetPersonality.ignoreBones))
            {
                buffer.Append(trans.name).Append("_P").Append("_x,");
                buffer.Append(trans.name).Append("_P").Append("_y,");
                buffer.Append(trans.name).Append("_P").Append("_z,");
                buffer.Append(trans.name).Append("_Q").Append("_x,");
                buffer.Append(trans.name).Append("_Q").Append("_y,");
                buffer.Append(trans.name).Append("_Q").Append("_z,");
                buffer.Append(trans.name).Append("_Q").Append("_w,");
            }
            buffer.Length -= 1;
            buffer.Append("\n");
        }

        public void Dispose()
        {
            // Export after Dispose writes an empty file.
            buffer.Clear();
        }

        public void Export(string fullExportName)
        {
            File.WriteAllText(fullExportName + ".csv", buffer.ToString());
        }
    }
}
