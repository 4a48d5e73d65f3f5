/*
 * Sets this RectTransform's height to the container's height each frame, in edit mode too, while
 * that height is under MaxHeight. At or above the limit, the last height set stays, so a 600-high
 * container leaves the height it had before.
 */
using UnityEngine;
using UnityEngine.UI;
[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class FitScroller : MonoBehaviour {
    public RectTransform container;
    private RectTransform myRect;
    public int MaxHeight = 400;
    // Use this for initialization
    void Start () {
        myRect = GetComponent<RectTransform>();
    }
	
	// Update is called once per frame
	void Update () {
        var rect = container.rect;
        if (rect.height < MaxHeight)
        {
            myRect.sizeDelta = new Vector2(myRect.sizeDelta.x, container.rect.height);
        }
    }
}
