using System.Collections;
using UnityEngine;
using UnityEngine.UI;
namespace Jalvorix.Studio
{
	public class PanelManager : MonoBehaviour
	{
		public static PanelManager I;
		public bool buzzOrNot = true;
		public BuzzMode mode = BuzzMode.Flash;

		public enum BuzzMode { Jazz, Flash }
		public float effectTime = 0.2f;
		void OnEnable ()
		{
			I = this;
		}

		Color color = Colors.Red;

		bool effectActive = false;

		public static void BuzzMe (StudioPanel panel)
		{
			if (I.buzzOrNot) {
				Debug.LogWarning ("Implement shared buzz behaviour here");
				switch (I.mode) {
				case BuzzMode.Flash:
					// Coroutines are started by name with one argument, so the methods must stay
					// named "flash" and "buzz" and keep a matching parameter type.
					I.StartCoroutine ("flash", panel.settings.baseFrame);
					break;
				default:
					I.StartCoroutine ("buzz", panel.gameObject);
					break;
				}
			}
		}

		protected IEnumerator buzz (GameObject go)
		{
			iTween.ShakeRotation (go, iTween.Hash ("z", 5, "time", effectTime));
			yield return new WaitForSeconds (effectTime);
			go.transform.rotation = Quaternion.identity;
		}

		protected IEnumerator flash (Image image)
		{
			// effectActive drops a flash requested while another is running, so the saved base
			// colour is never captured mid-fade. A null frame does nothing.
			if (!effectActive && image != null) {
				effectActive = true;

				float startTime = Time.time;

				Color baseColor = image.color;

				while (startTime + effectTime > Time.time) {
					// Gives the fraction of effectTime elapsed; with 0.2 and 0.1 seconds gone it
					// is 0.5, so the colour is halfway back.
					float percent = Mathf.InverseLerp (0, effectTime, Time.time - startTime);
					image.color = Color.Lerp (color, baseColor, percent);
					yield return null;
				}

				image.color = baseColor;
				effectActive = false;

			}
		}
	}
}
