/*
 * One shared tooltip box that Tooltip components drive through ShowTip and HideTip. ShowTip either
 * ignores a repeated request, swaps the text for the current owner, or takes a new owner, parks
 * the box off screen and starts RefreshSize. Once that coroutine marks the size refreshed, Update
 * places the box each frame by the chosen TipMode, flips the pointer triangle and, in most modes,
 * keeps the box inside the screen margins. An owner that locks the tip stops other targets from
 * showing or hiding it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SingleTip : MonoBehaviour
{
    private static SingleTip _i;
    public Text tipText;
    private RectTransform target;

    public enum TipMode { MOUSE, MOUSE_X_TARGET_Y, MOUSE_X_TARGET_Y_LOCK_SAME, FOLLOW_TARGET, CONFORM_TO_TARGET }

    private bool showingTip;

    private RectTransform tipTrans;

    public bool DebugVerbose;

    /// <summary>
    /// Stays false until RefreshSize finishes; while it is false, Update keeps the box off screen
    /// in every mode.
    /// </summary>
    private bool tipRefreshed;
    private TipMode mode;
    /// <summary>
    /// True when the last ShowTip repeated the current owner, text and mode; read only by
    /// MOUSE_X_TARGET_Y_LOCK_SAME.
    /// </summary>
    private bool sameTip;
    private bool refreshPositioned;
    private bool lockOwner;

    public GameObject Triangle;

    /// <summary>
    /// Distances kept from the right and top edges (max) and from the left and bottom edges (min),
    /// used by TestBorders.
    /// </summary>
    public Vector2 maxMargin;
    public Vector2 minMargin;

    public Vector3 customOffset = Vector3.zero;


    /// <summary>
    /// Falls back to FindObjectOfType when Awake has not yet set the instance.
    /// </summary>
    public static SingleTip I
    {
        get
        {
            if (_i == null)
                _i = FindObjectOfType<SingleTip>();
            return _i;
        }

        set
        {
            _i = value;
        }
    }


    /// <summary>
    /// Set each frame by the owning Tooltip; CONFORM_TO_TARGET needs it, and other follow modes
    /// prefer it when set.
    /// </summary>
    public RectTransform followTarget;

    public bool MyTip(RectTransform target)
    {
        if (target == null)
            return false;
        return this.target == target;
    }

    public void LockOwner(RectTransform target)
    {
        if (this.target == target)
            lockOwner = true;
    }

    public void UnlockOwner(RectTransform target)
    {
        if (this.target == target)
            lockOwner = false;
    }

    void Awake()
    {
        I = this;
    }

    void Start()
    {
        tipTrans = GetComponent<RectTransform>();
        HideTip(null);

    }

    public void ShowTip(string text, RectTransform target, Vector2 offset, TipMode mode = TipMode.MOUSE)
    {
        if (lockOwner)
        {
            if (this.target != target)
                return;
        }

        // Tooltip calls ShowTip every frame after its delay, so this branch absorbs the repeats
        // without restarting the refresh.
        if (showingTip && this.target == target && text == tipText.text && this.mode == mode)//both same, do nothing
        {
            sameTip = true;
            return;
        }
        else
            sameTip = false;

        customOffset = offset;

        if (showingTip && this.target == target)//same target different tip and tip already showing, just replace current
        {
            tipText.text = text;
            this.mode = mode;
        }
        else//new target -> show
        {
            showingTip = true;
            // Parked off screen and marked unrefreshed so the new box is not seen until
            // RefreshSize finishes.
            transform.position = new Vector3(-10000, -10000, 0);
            refreshPositioned = false;
            tipRefreshed = false;
            this.target = target;
            tipText.text = text;
            gameObject.SetActive(true);
            StartCoroutine(RefreshSize(text));
            this.mode = mode;
        }

        // In CONFORM_TO_TARGET the size is copied from followTarget in Update, so both content
        // size fitters are switched off; other modes switch them back on.
        bool enabl = !(mode == TipMode.CONFORM_TO_TARGET);
        GetComponent<ContentSizeFitter>().enabled = enabl;
        tipText.gameObject.GetComponent<ContentSizeFitter>().enabled = enabl;

    }

    /// <summary>
    /// Waits for the end of a frame, empties the text, waits again, restores it and waits once more
    /// before setting tipRefreshed, so the box stays off screen for those frames.
    /// </summary>
    IEnumerator RefreshSize(string txt)
    {
        if (I.DebugVerbose)
            Debug.Log("<color=yellow>Tooltip: Refreshing size</color>");

        yield return new WaitForEndOfFrame();
        tipText.text = string.Empty;

        yield return new WaitForEndOfFrame();
        tipText.text = txt;

        yield return new WaitForEndOfFrame();
        tipRefreshed = true;

        if (I.DebugVerbose)
            Debug.Log("<color=yellow>Tooltip: size refreshed</color>");
    }

    public void HideTip(RectTransform target)
    {
        if (lockOwner)
        {
            if (this.target != target)
                return;
        }

        showingTip = false;
        tipText.text = string.Empty;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (NoTip.noTip)
        {
            transform.position = new Vector3(-10000, -10000, 0);
            return;
        }

        if (showingTip)
        {
            if (customOffset.y > 0)
            {
                // With a positive y offset the triangle sits 4 units below the bottom edge and 12
                // in from the right, upright; otherwise it sits 4 above the top edge, turned 180
                // degrees.
                Triangle.transform.localPosition = new Vector3(tipTrans.rect.width / 2 - 12, -(tipTrans.rect.height / 2) - 4, 0);
                Triangle.transform.rotation = Quaternion.Euler(0, 0, 0);
            }
            else
            {
                Triangle.transform.localPosition = new Vector3(tipTrans.rect.width / 2 - 12, +(tipTrans.rect.height / 2) + 4, 0);
                Triangle.transform.rotation = Quaternion.Euler(0, 0, 180);
            }

            switch (mode)
            {
                case TipMode.MOUSE:
                    if (tipRefreshed)
                    {
                        // Example: mouse at (500, 300), box height 40, no offset: y = 300 - (20 +
                        // 20) = 260, so the box's top edge is 20 units below the cursor.
                        transform.position = Input.mousePosition - new Vector3(0, tipTrans.rect.height / 2 + 20, 0) + customOffset;
                        TestBorders();
                    }
                    else
                        transform.position = new Vector3(-10000, -10000, 0);
                    break;
                case TipMode.FOLLOW_TARGET:
                    if (tipRefreshed)
                    {
                        if (followTarget)
                            transform.position = followTarget.position - new Vector3(0, tipTrans.rect.height / 2 + 20, 0) + customOffset;
                        else
                            transform.position = Input.mousePosition - new Vector3(0, tipTrans.rect.height / 2 + 20, 0) + customOffset;
                        TestBorders();
                    }
                    else
                        transform.position = new Vector3(-10000, -10000, 0);
                    break;
                case TipMode.CONFORM_TO_TARGET:
                    if (tipRefreshed)
                    {
                        // Unlike FOLLOW_TARGET there is no fallback here, so this mode needs
                        // followTarget set; TestBorders is not applied.
                        tipTrans.anchoredPosition = followTarget.anchoredPosition;
                        tipTrans.position = followTarget.position + customOffset;
                        tipTrans.sizeDelta = new Vector2(Mathf.Abs(followTarget.sizeDelta.x), Mathf.Abs(followTarget.sizeDelta.y));
                    }
                    else
                        transform.position = new Vector3(-10000, -10000, 0);
                    break;
                case TipMode.MOUSE_X_TARGET_Y:
                case TipMode.MOUSE_X_TARGET_Y_LOCK_SAME:
                    // Uses the owner's y, so target must be set. In LOCK_SAME mode without
                    // followTarget, the box is placed once and stays put while identical ShowTip
                    // calls repeat.
                    Vector3 pos = new Vector3(Input.mousePosition.x, target.position.y, 0);
                    if (tipRefreshed)
                    {
                        if (followTarget) {
                            transform.position = followTarget.position - new Vector3(0, tipTrans.rect.height / 2 + 20, 0) + customOffset;
                        } else if (!sameTip || mode == TipMode.MOUSE_X_TARGET_Y || !refreshPositioned)
                        {
                            transform.position = pos - new Vector3(0, tipTrans.rect.height / 2 + 20, 0) + customOffset;
                            TestBorders();
                            refreshPositioned = true;
                        }
                    }
                    else
                        transform.position = new Vector3(-10000, -10000, 0);


                    break;
            }
        }

    }


    /// <summary>
    /// Clamps the box centre so half its width and height stay within the margins. Example: screen
    /// width 1920, maxMargin.x 10, box width 200, x at 1900: 1900 + 100 &gt; 1910, so x becomes
    /// 1920 - 100 - 10 = 1810. The min checks run last, so they win when the box is too big for the
    /// space.
    /// </summary>
    void TestBorders()
    {
        if (transform.position.x + tipTrans.rect.width / 2 > Screen.width - maxMargin.x)
            transform.position = new Vector3(Screen.width - tipTrans.rect.width / 2 - maxMargin.x, transform.position.y, transform.position.z);
        if (transform.position.x - tipTrans.rect.width / 2 < minMargin.x)
            transform.position = new Vector3(tipTrans.rect.width / 2 + minMargin.x, transform.position.y, transform.position.z);
        if (transform.position.y + tipTrans.rect.height / 2 > Screen.height - maxMargin.y)
            transform.position = new Vector3(transform.position.x, Screen.height - tipTrans.rect.height / 2 - maxMargin.y, transform.position.z);
        if (transform.position.y - tipTrans.rect.height / 2 < minMargin.y)
            transform.position = new Vector3(transform.position.x, tipTrans.rect.height / 2 + minMargin.y, transform.position.z);

    }
}
