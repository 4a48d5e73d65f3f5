/*
 * A toggle for the export key reducer: clicking flips CloneExportOptions.useKeyReducer, and each
 * frame the background is green while it is on and white otherwise.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Jalvorix.Smartsuit.Studio
{
    public class reducerBtn : MonoBehaviour
    {
        public Image bgImg;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            bgImg.color = CloneExportOptions.useKeyReducer ? Colors.Green : Color.white;
        }

        public void ToggleClone()
        {
            bool use = !CloneExportOptions.useKeyReducer;
            CloneExportOptions.useKeyReducer = use;
        }


    }
}
