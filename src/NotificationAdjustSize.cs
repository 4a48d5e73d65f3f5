/*
 * Each LateUpdate sets this rect's width to the driver's local x plus the driver's width plus
 * extraWidth, keeping the height; for example 10 + 100 + 20 gives 130.
 */
using UnityEngine;

public class NotificationAdjustSize : MonoBehaviour {

    public RectTransform driver;
    RectTransform myTrans;
    public float extraWidth;

    void Start() {
        myTrans = GetComponent<RectTransform>();
    }

    void Update() {

    }

    private void LateUpdate() {
        float newwidth = driver.localPosition.x + driver.rect.width + extraWidth ;
        myTrans.sizeDelta = new Vector2(newwidth, myTrans.sizeDelta.y);
    }
}
