/*
 * Holds a suit identifier, a countdown delay and a file name as serializable public fields.
 * CountDownDelay clamps negative delays to zero, so -2 reads as 0. ToString joins the three fields
 * with commas.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.API {
    [System.Serializable]
    public class JSonInputV1 
    {
        public string smartsuit = string.Empty;
        public float countdown_delay = 4f;
        public string filename = string.Empty;

        public JSonInputV1() {

        }



        public float CountDownDelay { get {
                return Mathf.Max(0, countdown_delay);
            }
        }


        public override string ToString()
        {
            return smartsuit + "," + countdown_delay + ", "+ filename;
        }
    }
}
