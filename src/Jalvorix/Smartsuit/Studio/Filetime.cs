/*
 * Shows the loaded recording's duration with two decimals and a seconds suffix, so 12.3456 becomes
 * "12.35 s". The label is cleared when nothing is loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class Filetime : MonoBehaviour
    {
        public Text filetimeTxt;

        void Start()
        {

        }

        void Update()
        {
            if (RawPlayback.currentRecording != null)
            {
                filetimeTxt.text = "" + RawPlayback.currentRecording.Duration.ToString("0.00") + " s";
            }
            else
            {
                filetimeTxt.text = "";
            }
        }
    }
}
