/*
 * Keeps this RectTransform sized to its parent's rect with unit scale and a bottom-left pivot,
 * placed half the parent's height below the parent's pivot. Start caches both transforms and runs
 * a first fit spread over frames; LateUpdate then repeats the same fit every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CanvasFitToParent : MonoBehaviour
{

    RectTransform myTrans;
    RectTransform parentTrans;
    // Use this for initialization
    void Start()
    {
        myTrans = GetComponent<RectTransform>();
        parentTrans = myTrans.parent.GetComponent<RectTransform>();

        StartCoroutine(FixSize());
    }

    IEnumerator FixSize()
    {
        transform.position = Vector3.one * 10000; //move far away to trigger position changed event

        // Each yield waits one frame, so sizing comes a frame after the move and positioning a
        // frame after that.
        yield return null;

        myTrans.localScale = Vector3.one;
        myTrans.pivot = Vector2.zero;
        myTrans.sizeDelta = new Vector2(parentTrans.rect.width, parentTrans.rect.height);

        yield return null;

        // A parent 600 high gives local position (0, -300, 0).
        myTrans.localPosition = new Vector3(0, -parentTrans.rect.height / 2f, 0);

    }

    void LateUpdate()
    {

        myTrans.localScale = Vector3.one;
        myTrans.pivot = Vector2.zero;
        myTrans.sizeDelta = new Vector2(parentTrans.rect.width, parentTrans.rect.height);

        myTrans.localPosition = new Vector3(0, -parentTrans.rect.height / 2f, 0);

    }
}
