namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// The hub's WiFi API version and what it supports. A struct, so a hub whose info has not arrived
    /// yet reads as version 0.0.0 and supports nothing.
    /// </summary>
    public struct APIVersion
    {
        private readonly System.Version version;

        public APIVersion(uint packed)
        {
            version = packed.ToVersion();
        }

        private System.Version Version { get { return version ?? new System.Version(0, 0, 0); } }

        /// <summary>
        /// Hubs from API 2.1 on can stream without running the body model.
        /// </summary>
        public bool SupportsNoBodymodel { get { return Version >= new System.Version(2, 1, 0); } }

        /// <summary>
        /// Hubs from API 2.2 on keep location settings of their own.
        /// </summary>
        public bool SupportsLocalSettings { get { return Version >= new System.Version(2, 2, 0); } }

        public override string ToString()
        {
            return Version.ToString();
        }
    }
}
