/*
 * Shows or hides a list of objects from a bool reference, optionally flipped by inverseLogic, and
 * also runs in edit mode. When a transition object is set, a change from false to true shows the
 * transition for transitionTime seconds before the objects switch.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ObjectsVisibilityByBool : MonoBehaviour
{
    public BoolReference state;
    public bool inverseLogic;

    public List<GameObject> objects;

    [Space(20)]
    public GameObject transition;
    public float transitionTime;
    private float currentTransition = 0;

    private bool previousPass=false;

    private bool justEnabled;

    private void OnEnable()
    {
        // A change seen in the first LateUpdate after enabling applies at once instead of starting
        // the transition.
        justEnabled = true;
    }

    void LateUpdate()
    {
        foreach (var obj in objects)
        {
            bool pass = state.Value && !inverseLogic || !state.Value && inverseLogic;
            if (transition && !justEnabled)
            {
                if (pass && !previousPass)
                {
                    currentTransition = transitionTime;
                }
            }

            currentTransition -= Time.deltaTime;
            

            // The objects switch only once the timer has run out. Until then the transition object
            // stays shown.
            if (currentTransition <= 0)
            {
                obj.SetActive(pass);
                if (transition)
                {
                    transition.SetActive(false);
                }
            }
            else if (transition)
            {
                transition.SetActive(true);
            }

            previousPass = pass;
        }

        justEnabled = false;
    }
}
