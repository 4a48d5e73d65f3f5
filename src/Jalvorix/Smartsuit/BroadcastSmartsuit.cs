/*
 * Describes a suit known only by an IP address, with fixed values: 100 FPS, a 2-second TTL and
 * Wi-Fi API support; Calibrate does nothing.
 */
namespace Jalvorix.Smartsuit {
	internal class BroadcastSmartsuit : ISmartsuit
    {
		private string address;
        public BroadcastSmartsuit(string ipAddress)
        {
			address = ipAddress;
        }

		public float FPS { get { return 100; } }
		public float TTL { get { return 2f; } }
		public bool SupportsWiFiAPI { get { return true; } }

        public void Calibrate()
        {
        }

        public string IpAddress() { return address;  }
    }
}
