/*
 * A draggable splitter that moves vertically inside a container and sizes two scrollers around it.
 * A drag adds the pointer's vertical movement to the y it had when the drag began, clamped to plus
 * or minus half the container height. Each late update turns that y into a distance from the
 * container's bottom. The bottom scroller gets that distance as its height and the top scroller
 * gets the rest.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public partial class Resizer : MonoBehaviour, IDragHandler, IBeginDragHandler
{
	public RectTransform container;
	Vector3 initialPosition;
	public RectTransform topScroller;
	public RectTransform bottomScroller;

	private RectTransform myTrans;
	private Vector2 initialMouse;

	public Resizer()
	{
		initialPosition = Vector3.zero;
		initialMouse = Vector2.zero;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// The drag is measured from these two values, so movement is relative to where the drag
		// began, not incremental.
		initialPosition = myTrans.localPosition;
		initialMouse = eventData.position;
	}

	public void OnDrag(PointerEventData eventData)
	{
		Vector2 mouseNow = eventData.position;
		Vector2 mouseDelta = mouseNow - initialMouse;

		float myPos = initialPosition.y + mouseDelta.y;
		// For example, a 400-high container limits y to between -200 and 200.
		if(myPos > container.rect.height/2) myPos = container.rect.height/2;
		if(myPos < -container.rect.height/2) myPos = -container.rect.height/2;

		transform.localPosition = new Vector2(transform.localPosition.x,myPos);
	}

	void Start()
	{
		myTrans = GetComponent<RectTransform>();
	}

	void LateUpdate()
	{
		// For example, a container 400 high and a splitter at y 50 give localY 250, so the top
		// scroller is 150 and the bottom is 250.
		float localY = myTrans.localPosition.y + container.rect.height/2;
		if(localY > container.rect.height) localY = container.rect.height;
		if(localY < 0) localY = 0;

		topScroller.sizeDelta = new Vector2(topScroller.sizeDelta.x,Mathf.Abs(container.rect.height - localY));
		bottomScroller.sizeDelta = new Vector2(bottomScroller.sizeDelta.x,Mathf.Abs(localY));
	}
}
