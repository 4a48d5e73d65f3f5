/*
 * Sends queued suit requests over UDP one at a time and matches the replies, which arrive on a
 * background receive thread. Requests wait in a pending list, and Update sends the first one when
 * nothing is in flight. A request that expects a reply stays current until a valid reply arrives
 * or FixedUpdate runs its time-to-live down, after which Update sends it again. Finished or
 * abandoned requests move to the front of a history list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Jalvorix.Smartsuit.Networking
{
	[AddComponentMenu("Smartsuit/CommandSender"), DisallowMultipleComponent]
	public sealed class CommandSender : Threadable
	{
        public delegate void ReponseDelegate(byte[] data, IPEndPoint response);
		public event ReponseDelegate OnResponseReceived;

		/// <summary>
		/// Seconds a request waits for its reply; with a 0.02 s fixed step that is 25 FixedUpdate
		/// ticks.
		/// </summary>
		private float maxTtl = 0.5f;

		[Tooltip("The port the plugin will use to send commands to the Smartsuit. 5000 is the default.")]
		public int commandPort = 5000;
		[Tooltip("The port the Smartsuit is listening for commands. The default is 4000.")]
		public int smartsuitPort = 4000;

		private List<ISuitRequest> _oldSuitRequests = new List<ISuitRequest>();
		private List<ISuitRequest> _suitRequests = new List<ISuitRequest>();

		public IRequest[] OldSuitRequests {
			get{return _oldSuitRequests.ToArray ();}
		}

		public IRequest[] PendingSuitRequests {
			get{return _suitRequests.ToArray ();}
		}

		public bool RequestingData
		{ get { return currentRequest != null; } }

		private UdpClient receiveClient;
		private UdpClient sendClient;

		private Thread t;
		public static CommandSender I;
		private float ttl = 0f;

		private ISuitRequest currentRequest;

		private void Awake()
		{
			I = this;
			sendClient = new UdpClient { EnableBroadcast = true };
		}

		private void Start ()
		{
			AlwaysListen ();
		}

		private void OnDestroy() {
			base.OnDestroy();
			// receiveClient is cleared before Close so that the receive loop sees null and exits.
			// Close also ends the blocked Receive with an exception, which goes through
			// HandleResponseException.
			var client = receiveClient;
			receiveClient = null;
			if (client != null) client.Close();
			if (sendClient != null) sendClient.Close();
		}

		private void Update()
		{
			base.Update ();
			if (_suitRequests.Count > 0 && currentRequest == null) {
				AskWithResponse (_suitRequests [0]);
			}
		}

		private void FixedUpdate ()
		{
			if (currentRequest != null) {
				ttl -= Time.fixedDeltaTime;
				// On expiry the request is only dropped as current and stays first in the pending
				// list, so the next Update sends it again and Try counts another attempt.
				if (ttl <= 0f) {
					currentRequest = null;
				}
			} else {
				ttl = maxTtl;
			}
		}

		internal void SendRequest(ISuitRequest request)
		{
			_suitRequests.Add (request);
		}

		internal void CommandSuitsBroadcast ()
		{
			IPAddress[] addresses = NetworkUtilities.GetIPaddresses ();
			// Adds one request per local IPv4 address, each wrapping a BroadcastSmartsuit for that
			// address.
			foreach (var ip in addresses) {
				_suitRequests.Add (new SuitCryOutRequest (new BroadcastSmartsuit (ip.ToString ())));
			}
		}

		void AlwaysListen ()
		{

			receiveClient = new UdpClient(commandPort);

			t = new Thread(() =>
			{
				while (receiveClient != null) {

					IPEndPoint vive = new IPEndPoint (IPAddress.Any, 0);
					try
					{
						byte[] bytes = receiveClient.Receive(ref vive);
						HandleResponse(bytes, vive);
					}
					catch (System.Exception err)
					{
						HandleResponseException(err);
					}
				}
			});
			t.IsBackground = true;
			t.Start();
		}

		private void HandleResponse(byte[] data, IPEndPoint remoteEP)
		{
			if (currentRequest != null)
			{
				// A reply that fails Validate is ignored, and the request keeps waiting for
				// another reply or for its timeout.
				if (currentRequest.Validate(data, remoteEP))
				{
					ISuitRequest rememberRequest = currentRequest;
					DateTime time = DateTime.UtcNow;
					AddTaskToMainThread(delegate
					{
						rememberRequest.ProcessSuccess(data, time);
						RemoveRequest(rememberRequest); 
						currentRequest = null;
						if (OnResponseReceived != null) OnResponseReceived(data, remoteEP);
					});
				}
			}
			else
			{
				AddTaskToMainThread(delegate
				{
					Debug.LogWarning ("<color=red>Unhandled response " + data[0] + "-" + data[1] + "-" + data[2] + "-" + data[3] + "</color>");
				});
			}
		}

		private void HandleResponseException(System.Exception exce) {
			AddTaskToMainThread(delegate
			{
				currentRequest = null;
			});
			Debug.LogError(exce.Message+"\n"+exce.StackTrace);
		}

		private void AskWithResponse(ISuitRequest request)
		{
			if (ShouldExecuteRequest (request)) {
				// try it, and increase trie
				request.Try ();
				if (request.ExpectsResponse)
				{
					// ask and expect response
					currentRequest = request;
					SendCommand (request.GetBytesToSend (), request.GetIp (), smartsuitPort);
					ttl = maxTtl;
				}
				else
				{
					// ask and dont expect response
					SendCommand (request.GetBytesToSend (), request.GetIp (), smartsuitPort);
					// When no reply is expected, the request counts as done once it is sent, and
					// ProcessSuccess gets an empty payload.
					RemoveRequest (request);
					request.ProcessSuccess (new byte[]{ }, DateTime.UtcNow);
				}
			} else {
				// cancel tries
				RemoveRequest (request);
				request.ProcessFail ();
			}
		}

		private void RemoveRequest(ISuitRequest request)
		{
			// The Contains check stops a request that is removed twice from entering the history
			// twice; the newest entries go first.
			if (_suitRequests.Contains (request)) {
				_suitRequests.Remove (request);
				_oldSuitRequests.Insert (0, request);
			}
		}

		private bool ShouldExecuteRequest(ISuitRequest request)
		{
			if (!request.CanTryAgain() || request.Actor().TTL <= 0)
				return false;

			byte cmd = request.GetCommand ();

			// Commands other than 0x63 also need the suit to support the Wi-Fi API; 0x63 is sent
			// either way.
			if (cmd != 0x63 && !request.Actor ().SupportsWiFiAPI)
				return false;

			return true;
		}

		private void SendCommand(byte[] msg, string ip, int port)
		{
			IPAddress address;
			if (IPAddress.TryParse (ip, out address)) {
				IPEndPoint dest = new IPEndPoint( address, port);
				sendClient.Send (msg, msg.Length, dest);
			} else {
				Debug.LogError ("IP parse failed for suit ?? - I don't know which suit asked, fix me.");
			}
		}
    }
}
