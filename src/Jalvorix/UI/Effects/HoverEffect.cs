/*
 * Shows the visibleOnHover objects while the pointer is over this element and requiredState
 * passes. Entering while the state fails sets checkRefresh, and Update shows the objects once the
 * state passes. Update also shows them again whenever the pointer is still over the element, the
 * objects are hidden and the state passes. Leaving always hides them.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix;

namespace Jalvorix.UI.Effects {
	public class HoverEffect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
		public GameObject[] visibleOnHover;
		public Smartsuit.Studio.CompareState requiredState;

		bool hovering;
		bool visibility;
		bool checkRefresh;

		void Start() {
			SetObjectsVisibility(false);
		}

		public void OnPointerEnter(PointerEventData eventData) {
			hovering = true;
			SetVisibility(true);
		}

		public void OnPointerExit(PointerEventData eventData) {
			hovering = false;
			SetVisibility(false);
		}

		void SetVisibility(bool visible) {
			if(!visible)
				checkRefresh = false;

			if(visible && !requiredState.Pass()) {
				checkRefresh = true;
				return;
			} else {
				SetObjectsVisibility(visible && requiredState.Pass());
			}
		}

		public void RefreshVisibility() {
			SetObjectsVisibility(hovering && requiredState.Pass());
		}

		/// <summary>
		/// visibility records the last value applied, which Update compares with hovering.
		/// </summary>
		public void SetObjectsVisibility(bool visible) {
			visibility = visible;
			foreach (var item in visibleOnHover) {
				item.gameObject.SetActive(visible);
			}
		}

		private void Update() {
			if(checkRefresh && requiredState.Pass()) {
				checkRefresh = false;
				RefreshVisibility();
			}

			if(hovering == true && visibility == false) {
				if(requiredState.Pass())
					RefreshVisibility();
			}
		}
	}
}
