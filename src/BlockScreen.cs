using UnityEngine;

/// <summary>
/// Full-screen blocker centred on the screen and sized well past its edges.
/// </summary>
public class BlockScreen : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        RectTransform t = (RectTransform)transform;
        t.SetAnchor(AnchorPresets.MiddleCenter);
        // Five times the larger screen side, e.g. 1920x1080 gives 9600, so the panel still covers
        // the screen if the window grows.
        t.sizeDelta = Vector2.one * (Mathf.Max(Screen.width, Screen.height) * 5);
        // Screen pixel position, which places the centre correctly only on a screen-space canvas.
        t.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
    }
}
