/*
 * A single on-screen notification: NotificationManager creates it and calls Init, and Start then
 * applies text, type colour, loader, image and buttons and fades it in. It closes by timeout,
 * click or Cancel, each going through ClosePanel. ClosePanel optionally fades out, shrinks the
 * height to zero and destroys the object. Tweens run through iTween calling methods by name, and
 * the opening, opened and closing flags govern timing and interruption.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class Notification : MonoBehaviour, IPointerClickHandler {

	public delegate void NotificationEvent();

	public Text notifText;
	private NotificationOptions options;
	private float ttl;

	private bool isQuestion;
	public Image loader;
	public CanvasGroup group;

	private bool opening;
	private bool closing;
	private bool opened;

	public Image bgImg;
	public Image underline;
	public Color infoColor = Jalvorix.Colors.Green, alertColor = Jalvorix.Colors.Orange, errorColor = Jalvorix.Colors.Red;
	public float showTime;

	public iTween.EaseType showEase = iTween.EaseType.linear;
	public float minimizeTime = 1;
	public iTween.EaseType minimizeEase = iTween.EaseType.linear;

	private bool initialized;

	public GameObject loadingIndicatorContainer;
	public GameObject imgIndicatorContainer;
	public Image img;
	public GameObject buttonsContainer;

	public event NotificationEvent OnClick;

	public bool Loading {
		get {
			return options.loading;
		}

		set {
			// Writes into the stored options and toggles the spinner to match.
			options.loading = value;
			loadingIndicatorContainer.SetActive(value);
		}
	}

	public Sprite Sprite {
		get {
			return options.img;
		}

		set {
			options.img = value;
			img.sprite = options.img;
			// The image container is shown only when a sprite is set.
			imgIndicatorContainer.SetActive(options.img != null);
		}
	}

	public string Text {
		get {
			return options.text;
		}

		set {
			options.text = value;
			notifText.text = value;
		}
	}

	public bool Closing {
		get {
			return closing;
		}
	}

	public void Init(NotificationOptions options) {
		this.options = options;
		initialized = true;
	}

	private void Start() {
		// Without Init the object disables itself and shows nothing.
		if(!initialized) {
			gameObject.SetActive(false);
			return;
		}

		notifText.text = options.text;
		ttl = options.ttl;
		switch(options.type) {
			case NotificationType.INFO:
				underline.color = infoColor;
				break;
			case NotificationType.ALERT:
				underline.color = alertColor;
				break;
			case NotificationType.ERROR:
				underline.color = errorColor;
				break;
		}

		Loading = options.loading;
		Sprite = options.img;
		isQuestion = options.isQuestion;

		if(!isQuestion && buttonsContainer) {
			buttonsContainer.SetActive(false);
		}

		StartCoroutine(OpenPanel());
	}

	void Update() {
		// A ttl of 0 or less never times out; otherwise the countdown starts only after the
		// fade-in.
		if(options.ttl > 0 && opened && !closing) {
			ttl -= Time.deltaTime;
			if(ttl <= 0) {
				StartCoroutine(ClosePanel(true));
			}
		}
	}

	IEnumerator OpenPanel() {
		opening = true;

		// Starts fully transparent, so nothing shows before the first tween update.
		tweenOnUpdateCallBack(0f);

		iTween.ValueTo(gameObject, iTween.Hash("from", 0f,
			"to", 1f,
			"time", showTime,
			"onupdatetarget", gameObject,
			"onupdate", "tweenOnUpdateCallBack",
			"easetype", showEase));

		// opened is set only after showTime, so the ttl countdown excludes the fade-in.
		yield return new WaitForSeconds(showTime);

		opening = false;
		opened = true;
	}

	IEnumerator ClosePanel(bool fade) {
		closing = true;

		if(fade) {
			tweenOnUpdateCallBack(1f);

			// The tween is named per instance so StopByName can halt it.
			iTween.ValueTo(gameObject, iTween.Hash("name", "notif_" + gameObject.GetInstanceID(),
				"from", 1f,
				"to", 0f,
				"time", showTime,
				"onupdatetarget", gameObject,
				"onupdate", "tweenOnUpdateCallBack",
				"easetype", showEase));

			yield return new WaitForSeconds(showTime);
		} else {
			// Without fade the notification turns invisible at once before collapsing.
			tweenOnUpdateCallBack(0f);
		}

		// Shrinks the height from its current rect height to 0 before the object is destroyed.
		iTween.ValueTo(gameObject, iTween.Hash("name", "notif_" + gameObject.GetInstanceID(),
			"from", transform.GetComponent<RectTransform>().rect.height,
			"to", 0f,
			"time", minimizeTime,
			"onupdatetarget", gameObject,
			"onupdate", "tweenOnMinimizeCallBack",
			"easetype", minimizeEase));

		yield return new WaitForSeconds(minimizeTime);

		closing = false;

		if(closing || opening) {
			iTween.StopByName("notif_" + gameObject.GetInstanceID());
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Uses the CanvasGroup when present; otherwise sets the alpha of each graphic and keeps its
	/// colour.
	/// </summary>
	void tweenOnUpdateCallBack(float alpha) {
		if(group) {
			group.alpha = alpha;
		} else {
			bgImg.color = new Color(bgImg.color.r, bgImg.color.g, bgImg.color.b, alpha);
			underline.color = new Color(underline.color.r, underline.color.g, underline.color.b, alpha);
			notifText.color = new Color(notifText.color.r, notifText.color.g, notifText.color.b, alpha);
			img.color = new Color(img.color.r, img.color.g, img.color.b, alpha);
			loader.color = new Color(loader.color.r, loader.color.g, loader.color.b, alpha);
		}
	}

	void tweenOnMinimizeCallBack(float height) {
		this.GetComponent<RectTransform>().sizeDelta = new Vector2(this.GetComponent<RectTransform>().sizeDelta.x, height);
	}

	public void YesClicked() {
		// Goes through the click path first, so the options action and OnClick run before OnYes.
		OnPointerClick(null);

		if(OnYes != null)
			OnYes();
	}

	public void NoClicked() {
		OnPointerClick(null);

		if(OnNo != null)
			OnNo();
	}

	public event NotificationEvent OnYes;
	public event NotificationEvent OnNo;

	public void OnPointerClick(PointerEventData eventData) {

		if(closing || opening) {
			iTween.StopByName("notif_" + gameObject.GetInstanceID());
		}

		// Closes without fading, then runs the options action and OnClick; OnClick is cleared
		// afterwards, so its handlers fire once.
		StartCoroutine(ClosePanel(false));

		if(options.action != null) {
			options.action();
		}

		if(OnClick != null)
			OnClick();

		OnClick = null;
	}

    public void Cancel(bool fadeOut = false) {
        // Repeat cancels are ignored while the notification is closing.
        if(closing) return;
        if(closing || opening) {
			iTween.StopByName("notif_" + gameObject.GetInstanceID());
		}
        StartCoroutine(ClosePanel(fadeOut));
    }
}
