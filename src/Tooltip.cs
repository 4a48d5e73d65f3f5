/*
 * Per-element hover trigger for the shared SingleTip. Pointer enter starts a timer, and once
 * timeToAppear has passed, Update calls ShowTip every frame with this element's RectTransform as
 * owner. While SingleTip belongs to this element, Update also hands over followTarget and the lock
 * state. Leaving, losing focus or being disabled hides the tip unless lockOn is set, and a lock is
 * released by letting go of the left mouse button or holding specialKey.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class Tooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Used as the owner key in every SingleTip call, so SingleTip can tell this element's requests
    /// apart.
    /// </summary>
    [SerializeField]
    private RectTransform myTrans;
    public StudioKey specialKey;
    [TextArea(3, 10), Tooltip("The message to appear")]
    public string tip;
    private bool entered = false;
    private float passedTime = 0;
    [Tooltip("Delay before the tip shows")]
    public float timeToAppear = 0.5f;

    /// <summary>
    /// Cleared by the next left mouse button release or by specialKey, so a value set in the
    /// inspector lasts only until then.
    /// </summary>
    [Tooltip("Tooltip will be locked when hovering out of the area and will not allow other tips to open")]
    public bool lockOn = false;

    [Tooltip("Applicable when the behavior is to follow a target")]
    public RectTransform followTarget;

    [Tooltip("Defines the behavior of the tooltip.")]
    public SingleTip.TipMode mode;

    [Tooltip("Adds an offset to the tips position calculation")]
    public Vector2 customOffset;

    void Start()
    {
        myTrans = GetComponent<RectTransform>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (SingleTip.I.DebugVerbose)
            Debug.Log("Tooltip: Click");
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (SingleTip.I.DebugVerbose)
            Debug.Log("Tooltip: Down");
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        passedTime = 0;
        entered = true;
        
        if (SingleTip.I.DebugVerbose)
            Debug.Log("<color=yellow>Tooltip: Enter " + this.name + "</color>");
    }

    void OnApplicationFocus(bool focus)
    {
        if (!focus && entered)
        {
            // Runs the same exit path with no event data, which OnPointerExit does not read.
            OnPointerExit(null);
        }
    }

    void OnDisable()
    {
        if (entered)
        {
            OnPointerExit(null);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        entered = false;
        passedTime = 0;
        
        if (!lockOn)
            SingleTip.I.HideTip(myTrans);

        if (SingleTip.I.DebugVerbose)
            Debug.Log("<color=yellow>Tooltip: Exits " + this.name + "</color>");
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (SingleTip.I.DebugVerbose)
            Debug.Log("<color=yellow>Tooltip: Up " + this.name + "</color>");
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (SingleTip.I.DebugVerbose)
            Debug.Log("<color=yellow>Tooltip: Select " + this.name + "</color>");
    }

    void Update()
    {
        // While specialKey is held, the tip is never shown from here and is hidden when the
        // pointer is not over this element.
        if (StudioInput.GetKey(specialKey))
        {
            lockOn = false;
            if (!entered)
                SingleTip.I.HideTip(myTrans);
            return;
        }

        if (Input.GetMouseButtonUp(0))
        {
            lockOn = false;
            if (!entered)
                SingleTip.I.HideTip(myTrans);
        }

        if (entered || lockOn)
        {
            passedTime += Time.deltaTime;
            // With timeToAppear 0.5 at 60 frames a second, the tip shows from about the 31st frame
            // after entering.
            if (passedTime > timeToAppear)
            {


                SingleTip.I.ShowTip(tip, myTrans, customOffset, mode);
            }
        }

        if (SingleTip.I.MyTip(myTrans))
        {
            SingleTip.I.followTarget = followTarget;

            if (lockOn)
                SingleTip.I.LockOwner(myTrans);
            else
                SingleTip.I.UnlockOwner(myTrans);
        }
    }
}
