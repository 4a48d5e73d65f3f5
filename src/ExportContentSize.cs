/*
 * In each late update, sets this RectTransform's width to the widest registered export row hook
 * and keeps its height.
 */
using UnityEngine;

public class ExportContentSize : MonoBehaviour 
{
	RectTransform myTrans;

	void Start () 
	{
		myTrans = GetComponent<RectTransform>();
	}

	void LateUpdate () 
	{
		myTrans.sizeDelta = new Vector2(ExportRowSize.Width,myTrans.sizeDelta.y);
	}
}
