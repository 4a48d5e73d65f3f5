using System.IO;
using UnityEngine;

namespace Jalvorix.Studio
{
    /// <summary>
    /// The studio's version, shown in the UI and written into recordings, and the version of the hub
    /// firmware that ships with it.
    /// </summary>
    public static class SmartsuitStudioVersion
    {
        /// <summary>
        /// Added after the version number, e.g. for builds that load extra scenes.
        /// </summary>
        public static string SuffixLabel = "";

        /// <summary>
        /// Set only in builds made for the team; it shows their special actions.
        /// </summary>
        public static bool InsideJob = false;

        public static string Version
        {
            get { return typeof(SmartsuitStudioVersion).Assembly.GetName().Version.ToString(3) + SuffixLabel; }
        }

        private static uint? _firmwareVesion;

        /// <summary>
        /// Read once from the bundled hub firmware file (a 32-bit value at byte 8); 0 when the file
        /// is missing.
        /// </summary>
        public static uint firmwareVesion
        {
            get
            {
                if (_firmwareVesion == null)
                {
                    string path = Path.Combine(Application.streamingAssetsPath, "Studio", "hub_firmware.sfh");
                    _firmwareVesion = File.Exists(path) ? System.BitConverter.ToUInt32(File.ReadAllBytes(path), 8) : 0u;
                }
                return _firmwareVesion.Value;
            }
        }
    }
}
