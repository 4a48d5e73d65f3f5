/*
 * Turns suit datagrams into frames and tracks which suits are live. UDPReceiver hands each
 * datagram to HandleData on the main thread, which parses it and raises OnSuitData and then
 * OnSuitFrame. Frames that are not playback add to a per-suit counter, and Update turns the
 * counters into fps once a second. Frames that already exist, such as playback, enter through the
 * Frame overload and skip the raw-bytes event.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Networking
{
    /// <summary>
    /// The studio's suit listener: parses each datagram into a Frame (see StudioUtils.ParseFrame),
    /// counts frames per live suit and raises OnSuitData (raw bytes) and OnSuitFrame on the main
    /// thread.
    /// </summary>
    public class SmartsuitReceiver : UDPReceiver
    {
        internal delegate void OnSuitDataDel(float timestamp, SuitDataState state, string suitName, byte[] data);
        public delegate void OnSuitFrameDel(ref Frame hub);

        internal event OnSuitDataDel OnSuitData;
        public event OnSuitFrameDel OnSuitFrame;

        public static SmartsuitReceiver I;

        private readonly List<SmartsuitInfoInternal> liveSuits = new List<SmartsuitInfoInternal>();
        /// <summary>
        /// Holds the whole second of Time.time at the last fps roll-over. It starts at 0, so the
        /// first reset happens once Time.time reaches 1.
        /// </summary>
        private int second;

        /// <summary>
        /// Returns a new array on each call, so callers can't add or remove live suits through it.
        /// </summary>
        public SmartsuitInfo[] LiveSuits { get { return liveSuits.ToArray(); } }

        protected void Awake()
        {
            I = this;
        }

        /// <summary>
        /// The new modifier hides the base Update, so base.Update is called explicitly to keep
        /// Threadable's per-frame work running.
        /// </summary>
        private new void Update()
        {
            base.Update();
            // Once a second each suit's count becomes its fps; a suit that sent nothing is dropped.
            if ((int)Time.time == second) return;
            second = (int)Time.time;
            foreach (var suit in liveSuits) suit.ResetFps();
            // Removal runs after the reset so it tests the second that just ended. For example, a
            // suit with 0 frames in that second is dropped, and one with 100 stays.
            liveSuits.RemoveAll(suit => suit.Fps == 0);
        }

        protected override void HandleData(byte[] data, IPEndPoint point)
        {
            // Datagrams shorter than four bytes are dropped. Every other datagram is treated as
            // live data with a fresh SuitDataState.
            if (data.Length >= 4) HandleData(data, point, new SuitDataState());
        }

        /// <summary>
        /// Raises OnSuitData with the raw buffer before any OnSuitFrame handler runs, then passes
        /// the parsed frame on with the same state.
        /// </summary>
        internal Frame HandleData(byte[] data, IPEndPoint point, SuitDataState state)
        {
            Frame hub = StudioUtils.ParseFrame(data);
            hub.ipAddress = point.Address;
            hub.state = state;
            if (OnSuitData != null) OnSuitData(hub.timestamp, state, hub.name, data);
            HandleData(hub, point, state);
            return hub;
        }

        internal void HandleData(Frame hub, IPEndPoint point, SuitDataState state)
        {
            hub.ipAddress = point.Address;
            // A null state counts as live, so such frames are counted toward fps.
            hub.state = state ?? new SuitDataState();
            // Playback frames skip the counting, so replaying a take never makes a suit appear
            // live.
            if (!hub.state.isPlayback)
            {
                // Suits are matched by name alone, so two suits sending the same name share one
                // counter.
                var suit = liveSuits.Find(s => s.Suitname == hub.name);
                if (suit == null)
                {
                    suit = new SmartsuitInfoInternal();
                    suit.SetSuitName(hub.name);
                    liveSuits.Add(suit);
                }
                suit.AddFrame();
            }
            // Handlers receive the frame by ref, so a change made by one handler is seen by the
            // handlers after it.
            if (OnSuitFrame != null) OnSuitFrame(ref hub);
        }

        public static bool IsBroadCast(string ip)
        {
            IPAddress address;
            return IPAddress.TryParse(ip, out address) && address.AddressFamily == AddressFamily.InterNetwork
                && address.GetAddressBytes()[3] == 255;
        }
    }
}
