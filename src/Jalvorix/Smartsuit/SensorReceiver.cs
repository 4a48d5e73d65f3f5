/*
 * Base component that listens for suit frames on SmartsuitReceiver.I, subscribing in Start and
 * unsubscribing in OnDestroy. Each frame must pass AcceptFrame and may auto-select its suit name
 * once. It then reaches OnFrameReceived only if it matches HubID or HubID is "Any", and such
 * frames are counted per whole second to give FPS.
 */
using System;
using System.Linq;
using UnityEngine;



namespace Jalvorix.Smartsuit {
    using Jalvorix.Smartsuit.Networking;

    /// <summary>
    /// Abstract block that gets data from Smartsuit Pro.
    /// </summary>
    public abstract partial class SensorReceiver : MonoBehaviour {
        public string HubID;

        /// <summary>
        /// If set to true, the first smartsuit that sends any data is auto-selected.
        /// </summary>
        public bool autoSelect = true;

        public string HubIDSanitized {
            get {
                // Drops control characters and falls back to a fixed name when nothing is left.
                string sanitized = new string(HubID.Where(c => !Char.IsControl(c)).ToArray());
                if (String.IsNullOrEmpty(sanitized)) {
                    sanitized = "OOO";
                }
                return sanitized;
            }
        }

        protected void Start() {
            SmartsuitReceiver.I.OnSuitFrame += OnSuitFrame;
        }

        protected void OnDestroy() {
            SmartsuitReceiver.I.OnSuitFrame -= OnSuitFrame;
        }

        int frameCount = 0, previousSecond = 0;
        float _fps = 0;

        internal abstract bool CanSelectSmartsuit(string suitname);

        /// <summary>The last frame this receiver took.</summary>
        public Frame CurrentState { get; internal set; }

        internal virtual bool AcceptFrame(ref Frame hub) {
            return true;
        }

        internal virtual void OnSuitFrame(ref Frame hub) {
            if (!AcceptFrame(ref hub)) {
                return;
            }
            // The first frame whose name the subclass allows becomes the selected hub, and
            // autoSelect is cleared so this happens once.
            if (autoSelect && CanSelectSmartsuit(hub.name)) {
                HubID = hub.name;
                autoSelect = false;
            }
            if (hub.name != HubID && HubID != "Any") {
                return;
            }
            ++frameCount;
            OnFrameReceived(ref hub);
        }


        internal virtual void OnFrameReceived(ref Frame hub) {
            Debug.Log(hub.name);

        }

        // every second calculate how many frames were received from the suit
        protected virtual void FixedUpdate() {
            // Publishes the count whenever the whole-second value of Time.time advances, so FPS
            // gives the frames counted since the previous change.
            if ((int)Time.time > previousSecond) {
                _fps = frameCount;
                frameCount = 0;
                previousSecond = (int)Time.time;
            }
        }

        public float FPS {
            get { return _fps; }
        }
    }
}
