/*
 * Animates a LayoutElement's minimum height between zero and its first child's height as a shared
 * bool flips, so the layout opens to show the child or closes over it. The two flags mark a tween
 * in flight. While neither is set, Update polls for a mismatch, such as a resized child, and
 * restarts the tween.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class ExpandToFitChildIfBool : MonoBehaviour
{
	public BoolVariable expanded;
    public float animationTime = .3f;
    public iTween.EaseType ease = iTween.EaseType.easeOutCubic;

	private LayoutElement _myLayout;
    private LayoutElement Layout { get
        {
            if (!_myLayout)
            {
                _myLayout = GetComponent<LayoutElement>();
            }
            return _myLayout;
        } }

    private RectTransform _child;
    private RectTransform child { get
        {
            if (!_child)
            {
                _child = transform.GetChild(0) as RectTransform;
            }
            return _child;
        } }

    private bool maximizing = false, minimizing = false;
    void Start ()
	{
		// The reset happens before the listener is attached, so it starts the panel collapsed
		// without reaching OnStateChange.
		expanded.Value = false;
        expanded.OnChange.AddListener(OnStateChange);
        Layout.minHeight = 0;
    }

    void OnDestroy ()
    {
        expanded.OnChange.RemoveListener(OnStateChange);
    }

    void OnStateChange (bool value)
    {
        maximizing = value;
        minimizing = !value;

        // Tweens are named per instance, so stopping one never cancels another object's animation.
        // Starting from the current minHeight lets a reversal mid-tween carry on smoothly.
        iTween.StopByName("ExpandToFitChildIfBool_"+ gameObject.GetInstanceID());
        iTween.ValueTo(gameObject,iTween.Hash(
            "name","ExpandToFitChildIfBool_" + gameObject.GetInstanceID(),
            "from", Layout.minHeight,
            "to", value ? child.rect.height : 0, 
            "time", animationTime,
            "onupdatetarget", gameObject,
            "onupdate", "UpdateSize",
            "oncompletetarget", gameObject,
            "oncomplete", "AnimationComplete",
            "easetype", ease
        ));
    }

	void Update ()
	{
        if (!minimizing && !maximizing)
        {
            if (expanded.Value && child.rect.height != Layout.minHeight || !expanded.Value && Layout.minHeight > 0)
            {
                OnStateChange(expanded.Value);
            }
        }
    }

    void UpdateSize (float val)
    {
        Layout.minHeight = val;
    }

    void AnimationComplete ()
    {
        // Snaps to the exact target for the variable's current value, then clears both flags so
        // Update resumes polling.
        Layout.minHeight = expanded.Value ? child.rect.height : 0;
        maximizing = false;
        minimizing = false;
    }
}
