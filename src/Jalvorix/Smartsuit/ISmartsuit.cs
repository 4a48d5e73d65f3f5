/*
 * Common contract for a suit actor: address, frame rate, TTL, Wi-Fi API support and calibration.
 */
namespace Jalvorix.Smartsuit {

	public interface ISmartsuit {
		string IpAddress();
		float FPS { get; }
		float TTL { get; }
		bool SupportsWiFiAPI { get; }
		void Calibrate();
	}
}
