/*
 * Rotates this object between two Euler rotations with iTween as a bool variable flips. The flags
 * mark a tween in flight. While idle, Update compares the current angles with the target and
 * restarts the tween when they differ.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;
using UnityEngine.UI;

public partial class RotateAnimationBool : MonoBehaviour
{
	public BoolVariable variable;

    public float animationTime = .3f;
    // Euler angles of the closed (false) and open (true) states.
    public Vector3 rotationFrom, rotationTo = new Vector3(0, 0, 180);
    public iTween.EaseType ease = iTween.EaseType.easeOutCubic;
    private bool maximizing = false, minimizing = false;

    void Start ()
	{
		// The reset happens before subscribing, so this assignment does not reach OnStateChange.
		variable.Value = false;
		variable.OnChange.AddListener(OnStateChange);
    }

    void OnDestroy ()
    {
        variable.OnChange.RemoveListener(OnStateChange);
    }
		
    void OnStateChange (bool value)
    {
        maximizing = value;
        minimizing = !value;

        iTween.StopByName("rotateAnimationBool_" + gameObject.GetInstanceID());
        iTween.RotateTo(gameObject,iTween.Hash(
            "name","rotateAnimationBool_" + gameObject.GetInstanceID(),
            "rotation", !value ? rotationFrom : rotationTo, 
            "time", animationTime,
            "onupdatetarget", gameObject,
            "oncompletetarget", gameObject,
            "oncomplete", "AnimationComplete",
            "easetype", ease
        ));
    }
    

	void Update ()
	{
        if (!minimizing && !maximizing)
        {

            Vector3 shouldBeRotation = variable.Value ? rotationTo : rotationFrom;
            // The check is exact against the angles Unity reports in the 0 to 360 range. Targets
            // therefore need to be given in that form for the check to settle.
            if (transform.rotation.eulerAngles != shouldBeRotation)
            {
                OnStateChange(variable.Value);
            }
        }
    }

    void UpdateSize (float val)
    {
    }

    void AnimationComplete ()
    {
        // Snaps to the exact target for the variable's current value and clears the flags so
        // Update resumes checking.
        transform.rotation = Quaternion.Euler( variable.Value ? rotationTo : rotationFrom);
        maximizing = false;
        minimizing = false;
    }
}
