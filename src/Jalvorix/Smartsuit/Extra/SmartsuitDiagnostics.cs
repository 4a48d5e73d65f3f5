/*
 * Draws an on-screen table of live per-sensor readings for the Smartsuit on the same GameObject,
 * with buttons that send commands to it. Frames arrive through the SmartsuitLinked base, which
 * keeps the latest one in currentState, and OnGUI reads that state on each GUI pass. Update hands
 * each visible instance a slot from a static per-frame counter, so several suits stack vertically
 * instead of overlapping. Three arrays of smoothed vectors drive the thin bias lines under the
 * acceleration, magnetometer and gyro columns.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using System;

namespace Jalvorix.Smartsuit.Extra
{
    /// <summary>
    /// 
    /// A simple OnGUI system attached to a Smartsuit that shows live debug data
    /// 
    /// </summary>
    public partial class SmartsuitDiagnostics : SmartsuitLinked<Smartsuit>
    {
        /// <summary>
        /// 
        /// Enables the OnGUI system for debug data
        /// 
        /// </summary>
        public bool gui;

        /// <summary>
        /// Smoothed, length-capped copies of each sensor's gyro, magnetometer and acceleration,
        /// indexed by the sensor's position in the frame; the 40 slots bound the sensor index OnGUI
        /// can use.
        /// </summary>
        Vector3[] gyros, mags, accls;

        /// <summary>
        /// Static, so shared by every instance: frame holds the Time.frameCount the counter was
        /// last reset on, and number counts the instances with gui on that have already run Update
        /// this frame. mynumber is this instance's slot from that count.
        /// </summary>
        static int frame, number;
        int mynumber;

        /// <summary>
        /// 
        /// Default Constructor
        /// 
        /// </summary>
        public SmartsuitDiagnostics()
        {
            gui = true;
            gyros = new Vector3[40];
            mags = new Vector3[40];
            accls = new Vector3[40];
        }

        /// <summary>
        /// Shared by all instances; only the first Start that finds it missing creates the 1x1
        /// translucent white texture used for underlines.
        /// </summary>
        static Texture2D white;
        void Start()
        {
            if (!white)
            {
                white = new Texture2D(1, 1);
                white.SetPixel(0, 0, new Color(1, 1, 1, 0.8f));
            }
        }

        /// <summary>
        /// 
        /// Toggle OnGUI when "toggle key" is pressed
        /// 
        /// </summary>
        public KeyCode toggleKey;
        void Update()
        {
            // The first instance to update in a new frame resets the shared counter, so slots
            // restart at 0 each frame.
            if (frame < Time.frameCount)
            {
                number = 0;
                frame = Time.frameCount;
            }
            if (Input.GetKeyDown(toggleKey))
            {
                gui = !gui;
            }

            // Only visible instances take a slot. With two suits showing, the one updated first
            // gets 0 and draws at y 150; the next gets 1 and draws at y 350.
            if (gui)
            {
                mynumber = number;
                number++;
            }
        }

        /// <summary>
        /// 
        /// Overridable Link function
        /// 
        /// </summary>
        public override void LinkEnabled()
        {
            // Runs from the base OnEnable. A NaN start value would make every later Vector3.Lerp
            // result NaN, so the bias lines could never recover.
            checkValues(ref gyros);
            checkValues(ref mags);
            checkValues(ref accls);
        }

        //If a value is NaN, assume it should have been 0
        void checkValues(ref Vector3[] values)
        {
            for (int value = 0; value < values.Length; value++)
            {
                if (float.IsNaN(values[value].x) || float.IsNaN(values[value].y) || float.IsNaN(values[value].z))
                    values[value] = Vector3.zero;
            }
        }

        /// <summary>
        /// Draws a 1-pixel line under the last GUILayout element, starting at its horizontal centre
        /// and 15 pixels below its top, with a length of half its width times value. For a 50-pixel
        /// label and value 0.5, the line starts 25 pixels in and is 12.5 long, so it must follow
        /// its label directly.
        /// </summary>
        void GuiBiasUnderLine(float value)
        {
            Rect guir = GUILayoutUtility.GetLastRect();
            GUI.DrawTexture(new Rect(guir.x + guir.width / 2f, guir.y + 15f, (guir.width / 2f) * value, 1), white);
        }

        /// <summary>
        /// 
        /// OnGUI to write out live sensor data
        /// 
        /// </summary>
        private void OnGUI()
        {
            // Nothing is drawn while hidden or while the current frame reports size 0.
            if (!gui || currentState.Size == 0)
                return;

            // Raw mode means neither fused data nor the body model is active; the threshold
            // colours further down apply only then.
            bool rawData = !currentState.isUsingFuseData && !currentState.isRunningBodyModel;

            //gfx
            GUISkin normalSkin = GUI.skin;
            // GUISkin is a class, so this edits the shared skin in place; left alignment is
            // restored at the end of OnGUI.
            normalSkin.label.alignment = TextAnchor.MiddleLeft;
            GUI.skin = normalSkin;

            // logWidth is 64 + 16 * 50 + 68 = 932 pixels, and barX centres it: 1920 / 2 - 466 =
            // 494. Each slot sits 200 pixels below the previous one, starting at 150.
            int labelwidth = 50;
            int barHeight = 150 + mynumber * 200;
            int logWidth = (64 + (16 * labelwidth)) + 68;
            int barX = Screen.width / 2 - logWidth / 2;
            // The title is red when SmartsuitReceiver.IsBroadCast reports the actor's address and
            // green otherwise; the colour then returns to white for the buttons.
            GUI.color = SmartsuitReceiver.IsBroadCast(actor.IpAddress()) ? Color.red : Color.green;
            GUI.Label(new Rect(barX, barHeight, 300, 25), currentState.name + " @" + actor.IpAddress() + " "+ actor.FPS + "fps " + (currentState.isRunningBodyModel ? "BODY" : "NOBO") + "-" + (currentState.isUsingFuseData ? "FUSED" : "RAW"));
			
			GUI.color = Color.white;

			// Buttons are gridwidth / 7 wide, which is 632 / 7 = 90 with integer division.
			// buttonIndex starts at -2 and is pre-incremented, so the first button gets index -1
			// and sits at barX + 300 - 90 = barX + 210. Each later button moves 90 pixels right.
			int buttonWidthFactor = 7;
            int gridwidth = logWidth - 300;
            int buttonIndex = -2;

            // The six command buttons appear only when the actor can take commands; otherwise the
            // last two buttons shift into indices -1 and 0.
            if (actor.CanSendCommand())
            {
				if (GUI.Button(new Rect(barX + logWidth - gridwidth + (gridwidth / buttonWidthFactor) * ++buttonIndex, barHeight, gridwidth / buttonWidthFactor, 20), "Reset"))
                {
                    actor.HardRestart();
                }
                if (GUI.Button(new Rect(barX + logWidth - gridwidth + (gridwidth / buttonWidthFactor) * ++buttonIndex, barHeight, gridwidth / buttonWidthFactor, 20), "Kalman0"))
                {
                    actor.Restart();
                }
                if (GUI.Button(new Rect(barX + logWidth - gridwidth + (gridwidth / buttonWidthFactor) * ++buttonIndex, barHeight, gridwidth / buttonWidthFactor, 20), "Raw"))
                {
                    actor.RequestRawData();
                }
                if (GUI.Button(new Rect(barX + logWidth - gridwidth + (gridwidth / buttonWidthFactor) * ++buttonIndex, barHeight, gridwidth / buttonWidthFactor, 20), "Fused"))
                {
                    actor.RequestFusedData();
                }
                if (GUI.Button(new Rect(barX + logWidth - gridwidth + (gridwidth / buttonWidthFactor) * ++buttonIndex, barHeight, gridwidth / buttonWidthFactor, 20), "Body"))
                {
                    actor.RequestBodyData();
                }
                if (GUI.Button(new Rect(barX + logWidth - gridwidth + (gridwidth / buttonWidthFactor) * ++buttonIndex, barHeight, gridwidth / buttonWidthFactor, 20), "nobody"))
                {
                    actor.RequestNoBodyData();
                }
            }

            if (GUI.Button(new Rect(barX + logWidth - gridwidth + (gridwidth / buttonWidthFactor) * ++buttonIndex, barHeight, gridwidth / buttonWidthFactor, 20), "tglCtrl"))
            {
                actor.ToggleControl();
            }
            if (GUI.Button(new Rect(barX + logWidth - gridwidth + (gridwidth / buttonWidthFactor) * ++buttonIndex, barHeight, gridwidth / buttonWidthFactor, 20), "version"))
            {
                // Hands the display to SensorDiagnostics on the same object by enabling it and
                // disabling this component; if none exists, the click does nothing.
                SensorDiagnostics diag = GetComponent<Jalvorix.Smartsuit.Studio.SensorDiagnostics>();
                if (diag)
                {
                    diag.enabled = true;
                    enabled = false;
                }
            }

            //header
            GUILayout.BeginArea(new Rect(barX, barHeight + 25 + 16, logWidth, 16));
            // The header row sits 41 pixels below the title: four 16-pixel byte columns, then
            // 50-pixel columns in the order the data rows draw them.
            GUILayout.BeginHorizontal(GUILayout.MaxHeight(16));
            GUILayout.Label("id", GUILayout.Width(16));
            GUILayout.Label("ias", GUILayout.Width(16));
            GUILayout.Label("beh", GUILayout.Width(16));
            GUILayout.Label("cmd", GUILayout.Width(16));
            GUILayout.Label("acc.x", GUILayout.Width(labelwidth));
            GUILayout.Label("acc.y", GUILayout.Width(labelwidth));
            GUILayout.Label("acc.z", GUILayout.Width(labelwidth));
            GUILayout.Label("quat.w", GUILayout.Width(labelwidth));
            GUILayout.Label("quat.x", GUILayout.Width(labelwidth));
            GUILayout.Label("quat.y", GUILayout.Width(labelwidth));
            GUILayout.Label("quat.z", GUILayout.Width(labelwidth));
            GUILayout.Label("mag.x", GUILayout.Width(labelwidth));
            GUILayout.Label("mag.y", GUILayout.Width(labelwidth));
            GUILayout.Label("mag.z", GUILayout.Width(labelwidth));
            GUILayout.Label("gyro.x", GUILayout.Width(labelwidth));
            GUILayout.Label("gyro.y", GUILayout.Width(labelwidth));
            GUILayout.Label("gyro.z", GUILayout.Width(labelwidth));
            GUILayout.Label("time", GUILayout.Width(labelwidth));
            GUILayout.Label("FW", GUILayout.Width(labelwidth));
            GUILayout.EndHorizontal();
            GUILayout.EndArea();

            normalSkin.label.alignment = TextAnchor.MiddleRight;
            GUI.skin = normalSkin;

            //per-sensor data
            for (int i = 0; i < currentState.sensors.Length; i++)
            {
                // Flag colour for the row's four byte columns, by priority: magnetic interference
                // red, then local-settings trust green, then gyro overflow magenta, else white.
                bool MagneticInterference = currentState.sensors[i].MagneticInterference;
                bool OptionsByteLocalTrust = currentState.sensors[i].Local_settings_trust;
                bool GyroMax = currentState.sensors[i].GyroOverflow;

                if (MagneticInterference)
                    GUI.color = Color.red;
                else if (OptionsByteLocalTrust)
                    GUI.color = Color.green;
                else if (GyroMax)
                    GUI.color = Color.magenta;
                else
                    GUI.color = Color.white;
                // Row i starts at barHeight + 25 + 16 * (2 + i) + 4, so row 0 sits 61 pixels below
                // the title, 4 pixels past the header's bottom.
                GUILayout.BeginArea(new Rect(barX, barHeight + 25 + 16*(2+i) + 4, logWidth, 16));
                GUILayout.BeginHorizontal(GUILayout.MaxHeight(16));

                //bias works best when within [-1,1]		
                gyros[i] = Vector3.ClampMagnitude(Vector3.Lerp(gyros[i], currentState.sensors[i].gyro * 200, Time.deltaTime), 1f);
                mags[i] = Vector3.ClampMagnitude(Vector3.Lerp(mags[i], currentState.sensors[i].magnetometer, Time.deltaTime), 1f);
                accls[i] = Vector3.ClampMagnitude(Vector3.Lerp(accls[i], currentState.sensors[i].acceleration, Time.deltaTime), 1f);

                // BitConverter.ToString on a single byte gives two hex digits; for example, 10
                // shows as "0A".
                GUILayout.Label(System.BitConverter.ToString(new byte[] { currentState.sensors[i].addr }), GUILayout.Width(16));
                GUILayout.Label(System.BitConverter.ToString(new byte[] { currentState.sensors[i].isAnotherSensorConnected }), GUILayout.Width(16));
                GUILayout.Label(System.BitConverter.ToString(new byte[] { currentState.sensors[i].behavior }), GUILayout.Width(16));
                GUILayout.Label(System.BitConverter.ToString(new byte[] { currentState.sensors[i].command }), GUILayout.Width(16));
                GUI.color = Color.white;						// we may have set GUI.color to RED earlier
                // Deviation of the acceleration length from 1. In raw mode, above 0.04 is magenta
                // and below -0.02 is pink; a length of 1.05 gives 0.05, so it is magenta.
                float accelerationCorrection = currentState.sensors[i].acceleration.magnitude - 1f;
                if (rawData)
                {
                    if (accelerationCorrection > 0.04f)
                        GUI.color = Color.magenta;
                    else if (accelerationCorrection < -0.02f)
                        GUI.color = new Color(1, 0.5f, 1, 1);
                }
                GUILayout.Label(currentState.sensors[i].acceleration.x.ToString("0.00000"), GUILayout.Width(labelwidth));
                GuiBiasUnderLine(accls[i].x);
                GUILayout.Label(currentState.sensors[i].acceleration.y.ToString("0.00000"), GUILayout.Width(labelwidth));
                GuiBiasUnderLine(accls[i].y);
                GUILayout.Label(currentState.sensors[i].acceleration.z.ToString("0.00000"), GUILayout.Width(labelwidth));
                GuiBiasUnderLine(accls[i].z);
                GUI.color = Color.white;
                GUILayout.Label(currentState.sensors[i].quaternion.w.ToString("0.00000"), GUILayout.Width(labelwidth));
                GUILayout.Label(currentState.sensors[i].quaternion.x.ToString("0.00000"), GUILayout.Width(labelwidth));
                GUILayout.Label(currentState.sensors[i].quaternion.y.ToString("0.00000"), GUILayout.Width(labelwidth));
                GUILayout.Label(currentState.sensors[i].quaternion.z.ToString("0.00000"), GUILayout.Width(labelwidth));
                if (rawData)
                {
                    // In raw mode the magnetometer is yellow when its length is more than 0.035
                    // away from 0.475 and x is under 10; a length of 0.52 differs by 0.045, so it
                    // is yellow.
                    if (Mathf.Abs(currentState.sensors[i].magnetometer.magnitude - 0.475f) > 0.035f && currentState.sensors[i].magnetometer.x < 10f)
                        GUI.color = Color.yellow;
                    else
                        GUI.color = Color.white;
                }
                GUILayout.Label(currentState.sensors[i].magnetometer.x.ToString("0.00000"), GUILayout.Width(labelwidth));
                GuiBiasUnderLine(mags[i].x);
                GUILayout.Label(currentState.sensors[i].magnetometer.y.ToString("0.00000"), GUILayout.Width(labelwidth));
                GuiBiasUnderLine(mags[i].y);
                GUILayout.Label(currentState.sensors[i].magnetometer.z.ToString("0.00000"), GUILayout.Width(labelwidth));
                GuiBiasUnderLine(mags[i].z);
                if (rawData)
                {
                    // Raw gyro readings longer than 0.01 are cyan. Gyro values print with four
                    // decimals, while the other float columns use five.
                    if (currentState.sensors[i].gyro.magnitude > 0.01f)
                    {
                        GUI.color = Color.cyan;
                    }
                    else
                    {
                        GUI.color = Color.white;
                    }
                }
                GUILayout.Label(currentState.sensors[i].gyro.x.ToString("0.0000"), GUILayout.Width(labelwidth));
                GuiBiasUnderLine(gyros[i].x);
                GUILayout.Label(currentState.sensors[i].gyro.y.ToString("0.0000"), GUILayout.Width(labelwidth));
                GuiBiasUnderLine(gyros[i].y);
                GUILayout.Label(currentState.sensors[i].gyro.z.ToString("0.0000"), GUILayout.Width(labelwidth));
                GuiBiasUnderLine(gyros[i].z);
                GUI.color = Color.white;
                GUILayout.Label(currentState.sensors[i].microseconds.ToString(), GUILayout.Width(labelwidth));
                // Firmware comes from SuitInfo.details only when that array covers index i,
                // otherwise "---". Either way, a Sensor_liar flag turns the cell yellow until the
                // next row sets its flag colour.
                SmartsuitSensorsInfo info = actor.SuitInfo;
				if (info.details != null && info.details.Length > i)
				{
					if (currentState.sensors[i].Sensor_liar)
						GUI.color = Color.yellow;
					GUILayout.Label(actor.SuitInfo.details[i].Firmware, GUILayout.Width(labelwidth));
				}
				else
				{
					if (currentState.sensors[i].Sensor_liar)
						GUI.color = Color.yellow;
					GUILayout.Label("---", GUILayout.Width(labelwidth));
				}

                GUILayout.EndHorizontal();
                GUILayout.EndArea();
            }
            // Restores left alignment on the shared skin so later GUI code is unaffected.
            normalSkin.label.alignment = TextAnchor.MiddleLeft;
            GUI.skin = normalSkin;
        }
    }
}
