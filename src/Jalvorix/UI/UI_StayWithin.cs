/*
 * Shifts this element sideways in each LateUpdate so its horizontal extent stays inside the
 * container's; the vertical position is never changed.
 */
using UnityEngine;

namespace Jalvorix.UI {
	[RequireComponent(typeof(RectTransform))]
	public class UI_StayWithin : MonoBehaviour {
		public RectTransform container;
		RectTransform myTrans;

		// Use this for initialization
		void Start() {
			myTrans = GetComponent<RectTransform>();
		}

		void LateUpdate() {
			float minX = container.transform.position.x + container.rect.x;
			float maxX = container.transform.position.x + container.rect.x + container.rect.width;

			float myMinX = myTrans.transform.position.x + myTrans.rect.x;
			float myMaxX = myTrans.transform.position.x + myTrans.rect.x + myTrans.rect.width;

			// Example: the container spans 0 to 200 and the element spans -20 to 80, so delta is
			// 20 and the element moves right. If both edges overflow, the right-edge correction
			// wins.
			float delta = 0f;
			if(myMinX < minX)
				delta = minX - myMinX;
			if(myMaxX > maxX)
				delta = maxX - myMaxX;

			if(delta != 0f)
				myTrans.position += new Vector3(delta, 0f);
		}
	}
}
