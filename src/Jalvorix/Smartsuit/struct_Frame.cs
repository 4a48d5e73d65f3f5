using System;
using System.Runtime.InteropServices;
using Jalvorix.Smartsuit.Commands;
using Jalvorix.Smartsuit.Networking;
using UnityEngine;
using Jalvorix.Smartsuit.Studio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Net;
using Random = UnityEngine.Random;

namespace Jalvorix.Smartsuit {
    [Serializable]
	public partial struct Frame {
		public string name;
		public IPAddress ipAddress;
		public MCU[] sensors;
		public bool isUnicast, hasProfile, profileToggle, isRunningBodyModel, isUsingFuseData;
		public float timestamp;
		internal SuitDataState state;

		/// <summary>
		/// The constructor sizes sensors to SensorCount but leaves every entry at its default
		/// value.
		/// </summary>
		internal Frame(
			string Name,
			IPAddress IP,
			int SensorCount,
			bool isUnicast,
			bool hasProfile,
			bool profileToggle,
			bool runningBodyModel,
			bool usingFusedData,
			float timestmap,
			SuitDataState state
		) {
			name = Name;
			ipAddress = IP;
			sensors = new MCU[SensorCount];
			this.isUnicast = isUnicast;
			this.hasProfile = hasProfile;
			this.profileToggle = profileToggle;
			this.isRunningBodyModel = runningBodyModel;
			this.isUsingFuseData = usingFusedData;
			this.timestamp = timestmap;
			this.state = state;
		}
        /// <summary>
        /// Size is zero when sensors is null, as in a default-constructed Frame.
        /// </summary>
        public int Size { get => sensors == null ? 0 : sensors.Length; }
    }

	/// <summary>
	/// Individual sensor on the Smartsuit, accessed through the sensors of a Frame.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	[Serializable]
	public partial struct MCU {
		public byte addr, isAnotherSensorConnected, behavior, command;
		public Vector3 acceleration;
		public Quaternion quaternion;
		public Vector3 gyro;
		public Vector3 magnetometer;
		public uint microseconds;

		/// <summary>
		/// True when the sensor reports magnetic interference.
		/// </summary>
		public bool MagneticInterference { get => (command >> 7 & 1) != 0 || command == 37; }
		/// <summary>
		/// Each flag reads one bit of command, counting from bit 0. For example, command 0x40 sets
		/// only GyroOverflow.
		/// </summary>
		internal bool GyroOverflow { get => ((command >> 6 & 1) != 0); }
		internal bool Local_settings_trust { get => ((command >> 5 & 1) != 0); }
		internal bool Sensor_liar { get => ((command >> 3 & 1) != 0); }
		
		/// <summary>Rotation of sensor in Unity Quaternion</summary>
		public Quaternion UnityQuaternion { get => ReferenceSpace.NED2Unity( quaternion ); }

		/// <summary>Position of sensor in Unity Vector3. Only provided in a <see cref="SuitDataState.FUSED"/>.</summary>
		public Vector3 UnityPosition { get => ReferenceSpace.NED2Unity(magnetometer); }

		/// <summary>Velocity of sensor in Unity Vector3.</summary>
		public Vector3 UnityVelocity { get => ReferenceSpace.NED2Unity(gyro); }

		/// <summary>Acceleration of sensor in Unity Vector3.</summary>
		public Vector3 UnityAcceleration { get => ReferenceSpace.NED2Unity( quaternion * acceleration); }

		/// <summary>Magnetic forces on sensor in Unity Vector3</summary>
		public Vector3 UnityMagnetometer { get => ReferenceSpace.NED2Unity( quaternion * magnetometer); }

		/// <summary>Hexadecimal readout of the address of a sensor.</summary>
		public string HEX {
			// Formats the one-byte address as two uppercase hex digits. For example, addr 10 gives
			// "0A".
			get {
				var data = new byte[] {
					addr
				};
				return BitConverter.ToString( data );
			}
		}
	}
}
