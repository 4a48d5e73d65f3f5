/*
 * Each LateUpdate, in the editor as well, moves this element so that one axis sits a fixed
 * distance from a side of the anchor target.
 */
using UnityEngine;

namespace Jalvorix.UI {
	[RequireComponent(typeof(RectTransform))]
	[ExecuteInEditMode]
	public class UI_MaintainDistance : MonoBehaviour {
		public Anchor anchor;

		void LateUpdate() {
			if(!anchor.Target)
				return;

			float xPos = transform.position.x;
			float yPos = transform.position.y;

			switch (anchor.side) {
				case AnchorLock.LEFT:
					xPos = anchor.Target.position.x + anchor.distance;
					break;
				// Example: target x 100, width 50 and distance 10 give x 140, while the other axis
				// keeps its current value.
				case AnchorLock.RIGHT:
					xPos = anchor.Target.position.x + anchor.Target.rect.width - anchor.distance;
					break;
				case AnchorLock.TOP:
					yPos = anchor.Target.position.y + anchor.distance;
					break;
				case AnchorLock.BOTTOM:
					yPos = anchor.Target.position.y + anchor.Target.rect.height - anchor.distance;
					break;
			}

			transform.position = new Vector2(xPos, yPos);
		}
	}
}
