/*
 * Decodes a hub information packet into identity, version and location fields and formats them for
 * display. The constructor reads fixed offsets in machine byte order, and the Wi-Fi API version is
 * kept together with its parsed APIVersion.
 */
using System;
using System.Text;

namespace Jalvorix.Smartsuit
{
	public struct SmartsuitHubInfo
	{
		/// <summary>
		/// Firmware version.
		/// </summary>
		internal uint firmware;
		/// <summary>
		/// The bootloader version.
		/// </summary>
		internal uint bootloader;
		/// <summary>
		/// Microchip unique id, 4 uints, 1-4 in MSB-LSB order.
		/// </summary>
		internal uint[] unique_id;
		internal uint usb_api_version;
		private uint _wifi_api_version;
		internal uint bt_api_version;
		/// <summary>
		/// The serial number.
		/// </summary>
        internal byte[] serial_number;
        public float latitude;
        public float longitude;
        public float earth_mag_field_x ;
        public float earth_mag_field_z;
        public float gravity;

		internal SmartsuitHubInfo(byte[] data)
		{
			// Bytes 0-3 are skipped. The unique id is at 4-19, firmware at 20 and bootloader at
			// 24. The USB, Wi-Fi and Bluetooth API versions are at 28, 32 and 36, and the serial
			// number is at 40-51. Latitude, longitude, magnetic field X and Z, and gravity follow
			// as floats at 52-68. Data shorter than 72 bytes makes BitConverter or BlockCopy
			// throw.
			int i = 4;
			unique_id = new uint[4];
			unique_id[0] = BitConverter.ToUInt32(data, i);
			i += 4;
			unique_id[1] = BitConverter.ToUInt32(data, i);
			i += 4;
			unique_id[2] = BitConverter.ToUInt32(data, i);
			i += 4;
			unique_id[3] = BitConverter.ToUInt32(data, i);
			i += 4;
			this.firmware = BitConverter.ToUInt32(data, i);
			i += 4;
			this.bootloader = BitConverter.ToUInt32(data, i);
			i += 4;
			this.usb_api_version = BitConverter.ToUInt32(data, i);
			i += 4;
			_wifi_api_version = BitConverter.ToUInt32(data, i);
			i += 4;
			this.bt_api_version = BitConverter.ToUInt32(data, i);
			i += 4;
			this.serial_number = new byte[12];
			Buffer.BlockCopy(data, i, serial_number, 0, 12);
			i += 12;

            latitude = BitConverter.ToSingle(data, i);
            i += 4;

            longitude = BitConverter.ToSingle(data, i);
            i += 4;

            earth_mag_field_x = BitConverter.ToSingle(data, i);
            i += 4;

            earth_mag_field_z = BitConverter.ToSingle(data, i);
            i += 4;

            gravity = BitConverter.ToSingle(data, i);
            i += 4;
            // Derived from the raw value; the wifi_api_version setter keeps the two in step when
            // the version is changed later.
            WiFiAPI = new APIVersion(_wifi_api_version);
		}

		internal uint wifi_api_version { get {
				return _wifi_api_version;
			} set {
				_wifi_api_version = value;
                WiFiAPI = new APIVersion(_wifi_api_version);
			}
		}

		public APIVersion WiFiAPI { get; private set; }
		public string UniqueIDHex { get { 
				// Uses hex without zero padding, so an id part of 0x0A gives "A"; a default struct
				// with no id array gives the dotted placeholder.
				if (unique_id != null && unique_id.Length == 4) {
					var builder = new StringBuilder (unique_id [0].ToString ("X"));
					builder.Append ("-");
					builder.Append (unique_id [1].ToString ("X"));
					builder.Append ("-");
					builder.Append (unique_id [2].ToString ("X"));
					builder.Append ("-");
					builder.Append (unique_id [3].ToString ("X"));
					return builder.ToString ();
				}
				return "..-..-..-..";
			}
		}

		public string Firmware { get { return firmware.ToVersion ().ToString (); } }
		public string Bootloader { get { return bootloader.ToVersion ().ToString (); } }
		internal byte[] SerialNumber { get { 
				// Returns the stored array itself when it holds 12 bytes; otherwise it returns a
				// new zero-filled 12-byte array.
				if (serial_number != null && serial_number.Length == 12) {
					return serial_number;
				} else {
					return new byte[12];
				}
			}}
		public override string ToString ()
		{
			string str = "Serial:" + UniqueIDHex;
			str += " | firmware: " + Firmware + " | bootloader " + Bootloader;
			return str;
		}
	}
}
