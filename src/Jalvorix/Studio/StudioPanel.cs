using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using System.Collections.Generic;

namespace Jalvorix.Studio
{
	public class StudioPanel : StudioBehavior
	{
		public RectTransform rectTransform { get { return GetComponent<RectTransform> (); } }

		Button clickBlocker;

		int canvasDepth;

		public PanelRegionManager.PanelHook currentHook = new PanelRegionManager.PanelHook ();

		public StudioPanelSettings settings = new StudioPanelSettings ();

		/// <summary>
		/// Shared across all panels; a panel joins only once it has been hidden at least once.
		/// </summary>
		static List<StudioPanel> Panels = new List<StudioPanel> ();

		public virtual void RegisterSelf ()
		{
			if (!Panels.Contains (this)) {
				Panels.Add (this);
			}
		}


		public static bool AllowedToOpenPanel ()
		{
			Panels.RemoveAll (p => p == null);
			foreach (var panel in Panels) {
				// Any active panel without NoBlocking stops others from opening and is buzzed to
				// show why.
				if (!panel.settings.NoBlocking) {
					if (panel.gameObject.activeInHierarchy) {
						panel.Buzz ();
						Debug.Log ("Panel  blocks : " + panel.name);
						return false;
					}
				}
			}

			return true;
		}

		public virtual void HidePanel ()
		{
			Debug.Log ("Hides Panel: " + name);
			RegisterSelf ();
			gameObject.SetActive (false);
			ClickBlocker (false);
		}

		public virtual void HidePanel (bool force = false)
		{
			Debug.Log ("Hides Panel: " + name);
			RegisterSelf ();
			gameObject.SetActive (false);
			ClickBlocker (false);
		}

		public void setHook (PanelRegionManager.PanelHook newhook)
		{
			Debug.Log ("Setting hook!!");
			currentHook = newhook;
		}

		public void refreshHook ()
		{
			currentHook.Align (rectTransform);
		}

		public virtual void MovePanel (PanelRegionManager.PanelHook hook)
		{
			hook.Align (rectTransform);
		}

		public virtual void ShowPanel (PanelRegionManager.PanelHook newhook)
		{
			if (!settings.IgnoreBlocking && !AllowedToOpenPanel ()) {
				return;
			}
			setHook (newhook);
			ShowPanel ();
		}

		public virtual void ShowPanel ()
		{
			if (!settings.IgnoreBlocking && !AllowedToOpenPanel ()) {
				return;
			}

			Debug.Log ($"Shows Panel {name} @{transform.position}");
			// Showing an already open panel buzzes it instead of reopening, and fills in a missing
			// base frame for the flash.
			if (gameObject.activeSelf)
			{
				if (settings.baseFrame == null) {
					settings.baseFrame = GetComponent<Image> ();
				}

				Buzz ();
			} else {
				gameObject.SetActive (true);

				ClickBlocker (true);
			}
			currentHook.Align (rectTransform);
		}




		public virtual void Buzz ()
		{
			PanelManager.BuzzMe (this);
		}


		protected IEnumerator buzz ()
		{
			iTween.ShakeRotation (gameObject, iTween.Hash ("z", 5, "time", 0.5f));
			yield return new WaitForSeconds (0.5f);
			transform.rotation = Quaternion.identity;
		}

		public void OutOfPanelClick ()
		{
			Debug.Log ($"Clicks outside of panel {name}");
			if (settings.outsideClicksHidePanel) {
				HidePanel ();
			}
		}

		void ClickBlocker (bool setactive)
		{
			ClickCatcher ();
			// The blocker is shown only when clicks behind are blocked or outside clicks hide the
			// panel.
			bool newactive = (!settings.blockClicksBehind && !settings.outsideClicksHidePanel) ? false : setactive;

			if (clickBlocker) {
				clickBlocker.gameObject.SetActive (newactive);
			}

			Canvas c = GetComponentInParent<Canvas> ();
			if (!settings.DoNotChangeCanvasSorting)
				if (newactive) {
					// Canvas order is saved and raised by 10000 so the panel and blocker draw
					// above other canvases, then restored on hide.
					canvasDepth = c.sortingOrder;
					c.sortingOrder = canvasDepth + 10000;
					Debug.Log ($"{name} set canvas to {c.sortingOrder}");
				} else {
					c.sortingOrder = canvasDepth;
					Debug.Log ($"{name} set canvas to {c.sortingOrder}");
				}
		}

		void ClickCatcher ()
		{
			if (clickBlocker != null) {
				clickBlocker.image.color = settings.background;
				return;
			}

			if (settings.ignoreCatcher) {
				// Without a catcher the panel is just centred on screen, e.g. at (960, 540) for
				// 1920x1080.
				transform.position = new Vector2 (Screen.width / 2, Screen.height / 2);
				return;
			}

			// create new panel (panel blocker) and make it child of parent to capture out of panel clicks
			GameObject outofPanelCapturePanel = new GameObject ("Catch clicks outside of panel");

			// children are ordered in heirarchy
			outofPanelCapturePanel.transform.parent = transform.parent;
			// The catcher goes last, then the panel is moved after it, so the catcher sits
			// directly under the panel and above older siblings.
			outofPanelCapturePanel.transform.SetAsLastSibling ();

			transform.SetAsLastSibling ();

			// give it an image component
			Image img = outofPanelCapturePanel.AddComponent<Image> ();

			// stretch the image
			RectTransform imgRectTransform = outofPanelCapturePanel.GetComponent<RectTransform> ();
			// Anchors 100 times past each edge make the catcher cover far beyond the parent,
			// catching any click outside the panel.
			imgRectTransform.anchorMin = Vector2.one * -100;
			imgRectTransform.anchorMax = Vector2.one * 100;
			imgRectTransform.anchoredPosition = Vector2.zero;
			imgRectTransform.localPosition = Vector2.zero;

			// set the opacity to something pretty low so u can still see whats going on and can tell if panel is active
			img.color = settings.background;

			// Make it a Button, disable transitions and allow to click even outside the panel space
			clickBlocker = outofPanelCapturePanel.AddComponent<Button> ();
			clickBlocker.transition = Selectable.Transition.None;
			clickBlocker.navigation = new Navigation () {
				mode = Navigation.Mode.None
			};

			// Add listener to the new button for closing panel. if user clicks out of the panial then the panel closes
			clickBlocker.onClick.AddListener (() => OutOfPanelClick ());

			// stores canvas depth for resetting
			canvasDepth = GetComponentInParent<Canvas> ().sortingOrder;

		}



	}

	/// <summary>
	/// How a panel blocks: other panels, clicks behind it (on a catcher of the background colour)
	/// and the canvas order.
	/// </summary>
	[System.Serializable]
	public class StudioPanelSettings
	{
		public bool NoBlocking, IgnoreBlocking, outsideClicksHidePanel, blockClicksBehind, DoNotChangeCanvasSorting, ignoreCatcher;
		// Low opacity, so what is behind the panel stays visible.
		public Color background = new Color (0f, 0f, 0f, 0.3f);
		public Image baseFrame;
	}
}
