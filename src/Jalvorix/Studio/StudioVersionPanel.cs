/*
 * Panel that registers itself as the static instance, starts hidden, and rewrites its text with
 * the current version every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix;

namespace Jalvorix.Studio {
	public class StudioVersionPanel : StudioPanel {
		public static StudioVersionPanel I;

		private void Awake() {
			I = this;
			HidePanel();
		}
	
		public Text versionTxt;
		void Update () {
        	versionTxt.text = "Version " + SmartsuitStudioVersion.Version;
		}
	}
}
