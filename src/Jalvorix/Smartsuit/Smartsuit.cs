/*
 * Abstract suit component that turns incoming frames into state, commands and callbacks.
 * OnFrameReceived stores each frame in CurrentState and refreshes a two-second TTL, which
 * LateUpdate counts down. On the first frame, or after the TTL runs out, it starts
 * InitializeLiveActor, which requests hub IDs, body dimensions and sensor info. Every command
 * wraps a request object with optional callbacks and hands it to CommandSender.I. Responses are
 * cached in ids, suitInfo, dimensions and geoInfo before the caller's callback runs. Subclasses
 * process frames through the Before/On/AfterSmartsuitData hooks.
 */
using Jalvorix.Smartsuit.Commands;
using Jalvorix.Smartsuit.Networking;
using System;
using System.Collections;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    public abstract class Smartsuit : SensorReceiver, ISmartsuit
    {
        public delegate void ActorEvent();
        public delegate void OnCommandSent();
        public delegate void OnFrameAppliedDel(ref Frame hub);

        public event OnCommandSent OnResetCommandSent;
        public event OnFrameAppliedDel OnNewFrame;
        public event ActorEvent OnSetBodyModel;
        /// <summary>
        /// Seconds left before the suit counts as stale. Each frame resets it to 2; at or below 0
        /// the next frame reinitializes, and CanSendCommand returns false.
        /// </summary>
        public float TTL { get { return _ttl; } }

        public bool SupportsWiFiAPI => supportsWiFiAPI;

        /// <summary>
        /// Compared with the leading dot-separated part of the hub's reported WiFi API version.
        /// </summary>
        private const int SUPPORTED_WIFI_API_MAJOR = 2;

		/// <summary>
		/// Written by the callbacks in InitializeLiveActor. Each initializing flag turns false when
		/// its request ends, and the matching success flag records the outcome.
		/// </summary>
		public InitializingState initializationState;

        private SmartsuitHubInfo ids;

        [SerializeField]
        private SmartsuitSensorsInfo suitInfo;

        internal int[] BoneOfAddr = new int[] { 160, 1, 129, 2, 130, 3, 131, 161, 162, 163, 64, 33, 97, 34, 98, 35, 99, 36, 100 };

		public Body dimensions { get; private set; }
        public bool IsUnicast => CurrentState.isUnicast;

        internal virtual bool UseProfileColor()
        {
            return CurrentState.hasProfile;
        }

        public bool HasProfile => CurrentState.hasProfile;
        /// <summary>
        /// Always the opposite of IsUnicast, both read from the latest frame.
        /// </summary>
        public bool IsBroadcast => !CurrentState.isUnicast;

        /// <summary>
        /// Accepts every frame with no filtering.
        /// </summary>
        internal override bool AcceptFrame(ref Frame hub)
        {
            return true;
        }

        private float _ttl = 2f;
        /// <summary>
        /// Starting true makes the first received frame run initialization.
        /// </summary>
        private bool firstTime = true;
        /// <summary>
        /// Starts true so commands are allowed before the hub ID check. The GetHubIds callback in
        /// InitializeLiveActor overwrites it.
        /// </summary>
        private bool supportsWiFiAPI = true;

		public SmartsuitHubInfo SuitIds => ids;

        public SmartsuitGeoInfo geoInfo { get; private set; }

		/// <summary>
		/// perform any re auth/init prcoesses rquired when this value is true
		/// </summary>
		/// <returns></returns>
		protected virtual bool SmartsuitNeedsInitialize()
        {
            // this is no good if a suit has already been assigned to this actor ( like by clicking the menu)
            return (TTL <= 0 || firstTime);
        }

		/// <summary>
		/// set any internal state variables to default, prior to intiailization
		/// </summary>
		protected virtual void Initialize()
        {
            // Makes the next frame start InitializeLiveActor again; SmartsuitActor.SetHubId calls
            // this when the hub ID changes.
            firstTime = true;
        }

        /// <summary>
        /// Set internal antispam flag
        /// </summary>
        protected virtual void SmartsuitWillInitialize()
        {
            // Cleared before the coroutine starts, so later frames do not start another one while
            // TTL stays positive.
            firstTime = false;
        }

		public string SerialNumber { get { return ids.UniqueIDHex; } }
        public string BootloaderVersion { get { return ids.Bootloader; } }
        public string FirmwareVersion { get { return ids.Firmware; } }
        public string WiFiAPIVersion { get { return ids.WiFiAPI.ToString(); } }
        /// <summary>
        /// True when the raw wifi_api_version field in ids is nonzero.
        /// </summary>
        public bool WiFiAPIChecked { get { return !(ids.wifi_api_version == 0); } }

		/// <summary>
		/// Maps smartsuit protocol address to Jalvorix bone index.
		/// <see cref="SmartsuitBoneSelectMenu"/> for index ordering
		/// </summary>
		/// <param name="addr"></param>
		/// <returns></returns>
		internal static int boneIndexforAddr(int addr)
		{
			/// <see cref="Jalvorix.Smartsuit.Networking.SmartsuitParser.DecodeOutgoingFrame(byte[])"/>
			switch (addr)
			{
				// Addresses 0, 128 and 160 all map to index 0. SmartsuitActor averages every
				// sensor that lands on index 0 or 8.
				case 0:
				case 128:
				case 160:
					return 0;
				case 1: return 1;
				case 129: return 2;
				case 2: return 3;
				case 130: return 4;
				case 3: return 5;
				case 131: return 6;
				case 161: return 7;
				case 32: return 8;
				case 96: return 8;
				case 33: return 11;
				case 97: return 12;
				case 34: return 13;
				case 98: return 14;
				case 35: return 15;
				case 99: return 16;
				case 36: return 17;
				case 100: return 18;
				case 162: return 8;
				case 163: return 9;
				case 64: return 10;
				// Unlisted addresses return 55, so callers must bound-check the index, as
				// SmartsuitActor does against its rotations array.
				default: return 55;
			}
		}

		public uint FirmwareVersionUint => ids.firmware;

		public SmartsuitSensorsInfo SuitInfo => suitInfo;

        // rx functions

        public void GetHubIds(Action<SmartsuitHubInfo> onResponse, Action onFail)
        {
            var req = new Networking.SuitIdRequest(this, ids => 
            {
                // Caches the IDs before forwarding, so SerialNumber and the other ID properties
                // already reflect this response inside onResponse.
                this.ids = ids;
                onResponse(ids);
            }, onFail);

            CommandSender.I.SendRequest(req);
        }

		protected internal virtual IEnumerator InitializeLiveActor()
		{
            // Polls once per frame until a stored frame has a positive Size and a non-null IP
            // address.
            while (string.IsNullOrEmpty(IpAddress()))
            {
                yield return null;
            }

			// All three flags are reset first. The three requests below are issued without waiting
			// on one another, and each updates only its own pair of flags.
			initializationState = new InitializingState
			{
				initializingBodyModel = true,
				initializingSensors = true,
				initializingHub = true,

				initializedBodyModelSuccess = false,
				initializedSensorsSuccess = false,
				initializedHubSuccess = false
			};

			GetHubIds(msg =>
			{
				// The major part of the reported WiFi API version must match
				// SUPPORTED_WIFI_API_MAJOR.
				int wifiApiMajor;
				// Takes the text before the first dot and parses it. For example "2.4" gives 2 and
				// passes, "3.0" fails, and a non-numeric prefix fails TryParse. A false result
				// blocks the transform, body and geo commands and stops frame processing.
				supportsWiFiAPI = int.TryParse(msg.WiFiAPI.ToString().Split('.')[0], out wifiApiMajor)
					&& wifiApiMajor == SUPPORTED_WIFI_API_MAJOR;
				initializationState.initializingHub = false;
				initializationState.initializedHubSuccess = supportsWiFiAPI;
				initializationState.timestamp = Time.time;
			}, () =>
			{
				initializationState.initializingHub = false;
				initializationState.initializedHubSuccess = false;
				initializationState.timestamp = Time.time;
				UnityEngine.Debug.LogError("Failed to get suit ID.");
			});

            // On success GetBodyDimensions has already called SetBody, so dimensions is updated
            // and OnSetBodyModel has fired before this callback.
            GetBodyDimensions(msg =>
            {
				initializationState.initializingBodyModel = false;
				initializationState.initializedBodyModelSuccess = true;
				}, () =>
				{
					initializationState.initializingBodyModel = false;
					initializationState.initializedBodyModelSuccess = false;
					UnityEngine.Debug.LogError("Failed to set or get body model");
				});

            GetSensorIds(info =>
            {
                initializationState.initializingSensors = false;
                initializationState.initializedSensorsSuccess = true;
            }, () =>
            {
                initializationState.initializingSensors = false;
                initializationState.initializedSensorsSuccess = false;
                UnityEngine.Debug.LogError("Failed to get suit info.");
            });

		}

		// 0x10 - Suit_LSTRSEN (, + , I, I)
		public void GetSensorIds(Action<SmartsuitSensorsInfo> onResponse, Action onFail)
        {
            var req = new Networking.SuitInfoRequest(this, info => 
            {
                // Cached so SuitInfo returns the latest sensor list.
                this.suitInfo = info;
                onResponse(info);
            }, () =>
            {
                onFail();
            });

            CommandSender.I.SendRequest(req);
        }

		// 0x04
		public void GetSmartsuitTransform(Action<SmartsuitTransform> onResponse, Action onFail)
		{
			// Callbacks are passed through unchanged; nothing is cached for transforms.
			var req = new Networking.SuitPositionRequest(this, onResponse, onFail);

			CommandSender.I.SendRequest(req);
		}

        public string IpAddress()
        {
            // Returns an empty string until a frame with a positive Size and an IP has been
            // stored; InitializeLiveActor waits on this.
            if (CurrentState.Size > 0 && CurrentState.ipAddress != null)
            {
                return CurrentState.ipAddress.ToString();
            }
            return String.Empty;
        }

        // 0x68
        public void Restart()
        {
            var req = new Networking.SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.CMD_RESTART);

            CommandSender.I.SendRequest(req);

            // Fires right after SendRequest returns, without waiting for any reply from the suit.
            if (OnResetCommandSent != null)
                OnResetCommandSent();
        }

        // 0x40
        public void HardRestart()
        {
            var req = new Networking.SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.CMD_HARD_RESTART);

            CommandSender.I.SendRequest(req);
        }

        // 0x60
        public void Calibrate()
        {
            var req = new Networking.SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.CMD_CALIBRATE);

            CommandSender.I.SendRequest(req);
        }

        // 0x57 - broadcast
        public void Broadcast()
        {
            var req = new Networking.SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.CMD_BROADCAST);

            CommandSender.I.SendRequest(req);
        }

        // 0x56 - unicast
        public void Unicast()
        {
            // Unicast uses its own request type, unlike the single-byte commands around it.
            var req = new Networking.SuitUnicastRequest(this, null, null);

            CommandSender.I.SendRequest(req);
        }

        // 0x61 - A Pose
        public void ClearAPose()
        {
            var req = new Networking.SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.CMD_A_POSE);

            CommandSender.I.SendRequest(req);
        }

        public void SendSimpleCommand(SmartsuitCommandMSG cmd)
        {
            // Sends any command as its byte value with no response handling.
            var req = new Networking.SuitSimpleRequest(this, null, null, (byte)cmd);

            CommandSender.I.SendRequest(req);
        }

        // 0x03
        public void SetSmartsuitTransform(Vector3 position, Quaternion rotation)
        {
            // Refuses the command without calling anything when the hub's WiFi API major version
            // did not match.
            if (!supportsWiFiAPI)
            {
                Debug.LogWarning("The command can't be sent to the suit, since its WiFi API version isn't supported.");
                return;
            }

            var req = new Networking.SuitPositionSetRequest(this, null, null, rotation, position);

            CommandSender.I.SendRequest(req);

            if (OnResetCommandSent != null)
                OnResetCommandSent();
        }

        // 0x46 - raw data
        internal void RequestRawData()
        {
			var req = new Networking.SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.CMD_RAW_DATA);

            CommandSender.I.SendRequest(req);
        }

        // 0x45 - fused data
        internal void RequestFusedData()
        {
			var req = new Networking.SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.CMD_FUSED_DATA);

            CommandSender.I.SendRequest(req);
        }

        // 0x65
        internal void RequestBodyData()
        {
			var req = new Networking.SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.CMD_FFB_MODE);

            CommandSender.I.SendRequest(req);
        }

        // 0x66 
        internal void RequestNoBodyData()
        {
            var req = new Networking.SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.CMD_FFM_MODE);

            CommandSender.I.SendRequest(req);
        }

        // 0x76 
        internal void ToggleControl()
        {
            var req = new Networking.SuitSimpleRequest(this, null, null, (byte)SmartsuitCommandMSG.CMD_TOGGLE_CONTROL);

            CommandSender.I.SendRequest(req);
        }

        // 0x05 blind set and get. 
        // note: to set the two different body models simultaneously
        public void ApplyBodyDimensions(Body body, Action<Body> onResponse, Action onFail)
        {
            if (!supportsWiFiAPI)
            {
                Debug.LogWarning("The command can't be sent to the suit, since its WiFi API version isn't supported.");
                // onFail runs immediately, so callers get a result even when nothing is sent.
                onFail();
                return;
            }

            // The set request has no callbacks, so the follow-up read is the only confirmation.
            SetBodyDimensions(body);

            // get straight afterwards 
            StartCoroutine(AskBDEnum(bd => { SetBody(bd); onResponse(bd); }, onFail));
        }

        private IEnumerator AskBDEnum(Action<Body> onResponse, Action onFail)
        {
            // Waits half a second before reading back the body model. On success SetBody runs
            // inside GetBodyDimensions and again in ApplyBodyDimensions' wrapper, so
            // OnSetBodyModel fires twice.
            yield return new WaitForSeconds(0.5f);
            GetBodyDimensions(onResponse, onFail);
        }

        // 0x55
        private void SetBodyDimensions(Body body)
        {
            var req = new Networking.SuitBodySetRequest(this, null, null, body);

            CommandSender.I.SendRequest(req);
        }

        // 0x06
        public void GetBodyDimensions(Action<Body> onResponse, Action onFail)
        {
            // Updates dimensions through SetBody before the caller's callback runs.
            var req = new Networking.SuitBodyRequest(this, body => { SetBody(body); onResponse(body); }, onFail);

            CommandSender.I.SendRequest(req);
        }

        internal void GetGeoInfo(Action<SmartsuitGeoInfo> onResponse, Action onFail)
        {
            var req = new Networking.SuitGeoInfoRequest(this, info =>
            {
                // Cached so the geoInfo property shows the last geo info read from the suit.
                geoInfo = info;
                onResponse(info);
            },
            onFail);

            CommandSender.I.SendRequest(req);
        }

		internal void ApplyGeoInfo(SmartsuitGeoInfo geoInfo, Action<SmartsuitGeoInfo> onResponse, Action onFail)
		{
			if (!supportsWiFiAPI)
			{
				Debug.LogWarning("Cannot apply Geo Info to suit, since its WiFi API version isn't supported.");
				onFail();
				return;
			}

            StartCoroutine(ApplyGeoInfoEnum(geoInfo, onResponse, onFail));
		}

        /// <summary>
        /// We want the UI to update with the new geo info, which the suit only sends on wifireconnect,
        /// So the fix is SetGeoInfo, wait, get geo info
        /// </summary>
        /// <param name="geoInfo"></param>
        /// <param name="onResponse"></param>
        /// <param name="onFail"></param>
        /// <returns></returns>
        private IEnumerator ApplyGeoInfoEnum(SmartsuitGeoInfo geoInfo, Action<SmartsuitGeoInfo> onResponse, Action onFail)
        {
            SetGeoInfo(geoInfo);
            // Same half-second gap as the body model apply, then reads the geo info back.
            yield return new WaitForSeconds(0.5f);
            GetGeoInfo(onResponse, onFail);
        }

        internal void SetGeoInfo(SmartsuitGeoInfo geoInfo)
        {
            // Sent with no callbacks; ApplyGeoInfoEnum reads the result back afterwards.
            var req = new Networking.SuitGeoInfoSetRequest(this, null, null, geoInfo);

            CommandSender.I.SendRequest(req);
        }

        internal virtual void SetBody(Body body)
        {
            dimensions = body;
            // Dimensions is stored even when OnSetBodyModel has no subscribers.
            if (OnSetBodyModel == null)
                return;
            OnSetBodyModel();
        }

        internal sealed override void OnFrameReceived(ref Frame hub)
        {
            // Must be compared before CurrentState is overwritten; afterwards both sides would be
            // equal.
            bool profileChanged = (CurrentState.profileToggle != hub.profileToggle);

            CurrentState = hub;

            bool needsInit = false;
            // True on the first frame or after more than two seconds without frames.
            if (SmartsuitNeedsInitialize())
            {
                needsInit = true;
                SmartsuitWillInitialize();
                // The coroutine's IP wait can pass at once, since CurrentState now holds this
                // frame.
                StartCoroutine(InitializeLiveActor());
            }

            // Each frame restores the full two-second TTL.
            _ttl = 2f;

			// With an unsupported API, the frame is still stored and TTL refreshed, but the hooks
			// and OnNewFrame are skipped. A reinitialization started above can set supportsWiFiAPI
			// back to true.
			if (!supportsWiFiAPI)
			{
				return;
			}

			// TTL was just set to 2, so this passes unless a subclass overrides CanSendCommand.
			if (CanSendCommand())
            {
                // request the body model, if the profile has changed
                if (profileChanged && !needsInit) 
                {
                    // Skipped when needsInit is true, because InitializeLiveActor already requests
                    // the body model.
                    GetBodyDimensions(body =>
                    {// no data to request
                    }, () =>
                    {
                        Debug.Log("Failed to get body dimensions."); // doing nothing is fine
						// do nothing if we fail, since we can recover later
					}
                    );
                }
            }

            // The hooks run in a fixed order on the same frame reference, before OnNewFrame
            // subscribers see it.
            BeforeSmartsuitData(ref hub);
            OnSmartsuitData(ref hub);
            AfterSmartsuitData(ref hub);

            if (OnNewFrame != null)
                OnNewFrame(ref hub);
        }

       /// <summary>
       /// Commands are allowed only while TTL is positive, meaning a frame arrived within the last
       /// two seconds.
       /// </summary>
       internal virtual bool CanSendCommand()
        {
            // clientside rate limit
            return TTL > 0;
        }


		protected virtual void BeforeSmartsuitData(ref Frame hub) { }
        protected virtual void OnSmartsuitData(ref Frame hub) { }
        protected virtual void AfterSmartsuitData(ref Frame hub) { }

        protected void LateUpdate()
        {
            // Counts down by frame time. For example, at 60 fps about 120 updates without a frame
            // bring TTL from 2 to 0.
            _ttl -= Time.deltaTime;
        }
    }
}
