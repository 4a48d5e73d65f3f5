/*
 * Fades the attached CanvasGroup's alpha over duration seconds each time the component is enabled,
 * in or out as fadeIn says; OnEnable records the start time that Update measures progress from.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class AnimateCanvasGroupAlpha : MonoBehaviour {

    CanvasGroup group;

    float startTime;
    public float duration = 1.0f;
    public bool fadeIn = true;

    CanvasGroup Group
    {
        get
        {
            if (!group)
            {
                group = GetComponent<CanvasGroup>();
            }
            return group;
        }
    }

    void Update()
    {
        float elpased = Time.time - startTime;
        // With duration 2 and 1 second elapsed, norm is 0.5, so alpha is 0.5 whether fading in or
        // out.
        float norm = elpased / duration;
        norm = Mathf.Clamp(norm, 0.0f, 1.0f);

        Group.alpha = (fadeIn ? norm : 1.0f-norm);
    }

    private void OnEnable()
    {
        Group.alpha = (fadeIn? 0 : 1);
        startTime = Time.time;
        Debug.Log("Will do animation!! " + name);
    }

    private void OnDisable()
    {
        Debug.Log("Will stop animatino...");
        Group.alpha = (fadeIn ? 0 : 1);
    }
}
