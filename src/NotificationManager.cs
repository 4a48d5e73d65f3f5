/*
 * Creates notifications from a template inside a container and keeps that container above the
 * recorder panel's parent rect. The single instance is reachable through I, and pointer enter and
 * exit update the hover state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NotificationManager : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    private bool hovering;
	public bool Hovering { get { return hovering; } }
	public Notification notificationTemplate;
	public RectTransform container;

	public static NotificationManager I;

	protected void Awake() {
		I = this;
	}


	RectTransform bottomRect;

	void Start() {
		// RecorderPanel.I must exist by Start.
		bottomRect = RecorderPanel.I.transform.parent.GetComponent<RectTransform>();
	}

	void OnDestroy() {
		if(I == this) {
			I = null;
		}
	}

	bool lockedUp = false;
	protected void LateUpdate() {
		if(!lockedUp) {
			// Places the container at the top edge of bottomRect, never below y 0.
			container.transform.position = new Vector3(container.transform.position.x, Mathf.Max(0, bottomRect.position.y + bottomRect.rect.height), container.transform.position.z);

			// Stops following once bottomRect sits at y 0 with more than one child, and stays
			// locked until one child or fewer remain.
			lockedUp = bottomRect.position.y == 0 && container.childCount > 1;
		} else {
			lockedUp = container.childCount > 1;
		}
	}

	public Notification ShowNotification(NotificationOptions options) {
		Notification notif = Instantiate(notificationTemplate);

		// Init runs before the clone is activated, so its Start sees the options.
		notif.Init(options);

		notif.gameObject.SetActive(true);

		notif.transform.SetParent(container);
		// The newest notification goes first in the container.
		notif.transform.SetAsFirstSibling();

		return notif;
	}

    public void OnPointerExit(PointerEventData eventData) {
        hovering = false;
        eventData.Use();
    }

    public void OnPointerEnter(PointerEventData eventData) {
        hovering = true;
        eventData.Use();
    }
}
