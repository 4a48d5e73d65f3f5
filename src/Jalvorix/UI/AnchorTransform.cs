using UnityEngine;

namespace Jalvorix.UI {
	[RequireComponent(typeof(RectTransform))]
	public class AnchorTransform : MonoBehaviour {
		public Anchor anchor;
		RectTransform myTrans;

		// Use this for initialization
		void Start() {
			myTrans = (RectTransform)transform;
		}

		// Update is called once per frame
		void Update() {
			if(!anchor.Target)
				return;

			float xPos = transform.position.x;
			float yPos = transform.position.y;

			// Only one axis follows the target; the other keeps its current value. RIGHT and
			// TOP measure the distance back from the far edge, as y points up.
			switch (anchor.side) {
				case AnchorLock.LEFT:
					xPos = anchor.Target.position.x + anchor.distance;
					break;
				case AnchorLock.RIGHT:
					xPos = anchor.Target.position.x + anchor.Target.rect.width - anchor.distance;
					break;
				case AnchorLock.TOP:
					yPos = anchor.Target.position.y + anchor.Target.rect.height - anchor.distance;
					break;
				case AnchorLock.BOTTOM:
					yPos = anchor.Target.position.y + anchor.distance;
					break;
			}

			transform.position = new Vector2(xPos, yPos);
		}
	}
}
