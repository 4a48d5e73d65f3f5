/*
 * Edits the export resampling options. A toggle flips useResample, shown by a green background. An
 * input field sets the frame rate used for both the export fps and the BVH fps. The field starts
 * at the current fps and drops any typed character that is not a digit.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Jalvorix.Smartsuit.Studio
{
    public class ResampleBtn : MonoBehaviour
    {
        public Image bgImg;
        public InputField field;

        // Use this for initialization
        void Start()
        {

            field.text = CloneExportOptions.fps.ToString();
            field.onValidateInput += delegate (string value, int index, char lastChar)
            {
                // Returning '\0' tells InputField to discard the character, so letters and signs
                // never reach SetFps.
                string numbers = "0123456789";
                if (numbers.IndexOf(lastChar) < 0)
                {
                    lastChar = '\0';
                }

                return lastChar;
            };
        }

        // Update is called once per frame
        void Update()
        {
            bgImg.color = CloneExportOptions.useResample ? Colors.Green : Color.white;
        }

        public void SetFps(string val)
        {
            // Empty text leaves both rates unchanged. Parse still throws when the digits overflow
            // Int32, e.g. "9999999999".
            if (!string.IsNullOrEmpty(val))
            {
                CloneExportOptions.fps = Int32.Parse(val);
                CloneExportOptions.bvhFps = Int32.Parse(val);
            }
        }

        public void ToggleClone()
        {
            CloneExportOptions.useResample = !CloneExportOptions.useResample;
        }
    }
}
