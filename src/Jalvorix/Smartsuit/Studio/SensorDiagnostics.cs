/*
 * Shows a full-screen GUI table of per-sensor identity data for the linked actor, and a key
 * toggles it on and off. The columns are serial number, firmware, calibration ID, boot version,
 * signature and calibration date. Update gives each visible instance a slot from a static counter
 * that resets every frame, so several instances stack their tables 200 pixels apart. OnGUI then
 * draws the hub firmware, one row per entry in actor.SuitInfo.details, and a button that hands
 * control to the raw-data diagnostics component.
 */
using Jalvorix.Structs;
using System;
using UnityEngine;


namespace Jalvorix.Smartsuit.Studio
{
    public class SensorDiagnostics : SmartsuitLinked<SmartsuitStudioActor>
    {
        string ip;

        public KeyCode toggleKey;

        public bool gui = true;

        /// <summary>
        /// Static, so shared by every instance: the frame at which the shared slot counter was last
        /// reset.
        /// </summary>
        static int frame;

        static int number;

        /// <summary>
        /// This instance's slot for the current frame, read by OnGUI to pick its vertical offset.
        /// </summary>
        int mynumber;


        private void Update()
        {
            // The toggle key is ignored while KeyState.KeyEdit is set.
            if (!KeyState.KeyEdit && Input.GetKeyDown(toggleKey))
            {
                gui = !gui;
            }

            // The first instance to run Update in a new frame resets the counter, so slots restart
            // at 0 each frame; three visible instances get 0, 1 and 2 in Update order.
            if (frame < Time.frameCount)
            {
                number = 0;
                frame = Time.frameCount;
            }

            if (gui)
            {
                // Only visible instances take a slot, so a hidden instance leaves no gap in the
                // stack.
                mynumber = number;
                number++;
            }
        }

        /// <summary>
        /// Builds a solid-colour texture by filling all width*height pixels with col, then uploads
        /// them with Apply.
        /// </summary>
        protected Texture2D MakeTex(int width, int height, Color col)
        {
            Color[] pix = new Color[width * height];
            for (int i = 0; i < pix.Length; i++)
                pix[i] = col;

            Texture2D result = new Texture2D(width, height);
            result.SetPixels(pix);
            result.Apply();

            return result;
        }


        private void OnGUI()
        {
            // Drawing is gated on currentState having sensors, although the rows come from
            // actor.SuitInfo.details.
            if (gui)
                if (currentState.Size > 0)
                {

                    int y = 50;

                    // Slot 0 starts at y=150 and slot 1 at y=350.
                    int offset = 150 + 200 * mynumber;


                    int numbwidth = 40;

                    int fwWidth = 80;

                    int calibrationWidth = 80;

                    int namewidth = 300;

                    int datewidth = 250;


                    // 40+80+3*80+300+250 = 910 pixels; the three calibration-width columns are
                    // calibration, boot_version and signature, and x centres the table.
                    int guiWidth = numbwidth + fwWidth + calibrationWidth * 3 + namewidth + datewidth;

                    int x = Screen.width / 2 - guiWidth / 2;

                    // An empty box over the whole screen acts as the backdrop behind the table.
                    GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);

                    GUILayout.BeginArea(new Rect(x, offset + 16, guiWidth, 16));
                    GUILayout.BeginHorizontal(GUILayout.MaxHeight(16));

                    GUILayout.Label("Hub firmware:" + actor.SuitIds.firmware.ToVersion());

                    // The swap happens only if a SmartsuitDiagnostics component exists on the same
                    // GameObject; otherwise the click does nothing.
                    if (GUILayout.Button("Show Raw Data"))
                    {
                        var comp = GetComponent<Extra.SmartsuitDiagnostics>();
                        if (comp)
                        {
                            comp.enabled = true;
                            this.enabled = false;
                        }
                    }

                    GUILayout.EndHorizontal();
                    GUILayout.EndArea();


                    GUILayout.BeginArea(new Rect(x, offset + 25 + 16, guiWidth, 16));
                    GUILayout.BeginHorizontal(GUILayout.MaxHeight(16));
                    GUILayout.Label("#", GUILayout.Width(numbwidth));
                    GUILayout.Label("serial number", GUILayout.Width(namewidth));
                    GUILayout.Label("firmware", GUILayout.Width(fwWidth));
                    GUILayout.Label("calibration", GUILayout.Width(calibrationWidth));
                    GUILayout.Label("boot_version", GUILayout.Width(calibrationWidth));
                    GUILayout.Label("signature", GUILayout.Width(calibrationWidth));
                    GUILayout.Label("cal.date");

                    GUILayout.EndHorizontal();
                    GUILayout.EndArea();
                    for (int i = 0; i < actor.SuitInfo.details.Length; i++)
                    {
                        var sensorsInfo = actor.SuitInfo;
                        var sensor = sensorsInfo.details[i];

                        var number = i.ToString("00");

                        // Each row is 16 px high, placed below the header: slot 0 row 0 sits at
                        // 150+25+32+4 = 211, and the header at 191.
                        GUILayout.BeginArea(new Rect(x, offset + 25 + 16 * (2 + i) + 4, guiWidth, 16));
                        GUILayout.BeginHorizontal(GUILayout.MaxHeight(16));


                        GUILayout.Label(number, GUILayout.Width(numbwidth));
                        GUILayout.Label(sensor.SerialNumber, GUILayout.Width(namewidth));
                        GUILayout.Label(sensor.Firmware, GUILayout.Width(fwWidth));
                        // Printed as 8 zero-padded lowercase hex digits.
                        GUILayout.Label(sensor.calibrationID.ToString("x8"), GUILayout.Width(calibrationWidth));
                        GUILayout.Label(sensor.boot_version.ToVersion().ToString(), GUILayout.Width(calibrationWidth));
                        GUILayout.Label(sensor.signature.ToString("x8"), GUILayout.Width(calibrationWidth));
                        GUILayout.Label(JavaTimeStampToDateTime(sensor.epoch).ToString());
                        GUILayout.EndHorizontal();
                        GUILayout.EndArea();
                    }
                }
        }

        /// <summary>
        /// Adds the seconds to 1970-01-01 UTC, then converts to local time; epoch 86400 gives
        /// 1970-01-02 00:00 UTC, shown in the local zone.
        /// </summary>
        public static DateTime JavaTimeStampToDateTime(uint javaTimeStamp)
        {
            // Timestamp is seconds past epoch
            System.DateTime dtDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dtDateTime = dtDateTime.AddSeconds(javaTimeStamp).ToLocalTime();
            return dtDateTime;
        }
    }
}
