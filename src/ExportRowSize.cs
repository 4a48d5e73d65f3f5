/*
 * Each row registers itself in a static list and leaves it on destroy. In each late update, every
 * row sets its width to the widest hook among all rows, or to its scroller's width if that is
 * larger, and keeps its height.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExportRowSize : MonoBehaviour 
{
	public static float Width
	{
		get
		{
			float retWidth = 0;
			// The width starts at zero, so with no registered rows it is 0. For example, hooks 120
			// and 300 wide give 300.
			foreach(ExportRowSize rs in rowSizes) retWidth = Mathf.Max(retWidth,rs.hook.rect.width);
			return retWidth;
		}
	}

	public RectTransform hook;

	internal RectTransform myTrans;
	public RectTransform scroller;

	static List<ExportRowSize> rowSizes = new List<ExportRowSize>();

	void Start () 
	{
		rowSizes.Add(this);
		myTrans = GetComponent<RectTransform>();
	}

	void OnDestroy()
	{
		rowSizes.Remove(this);
	}

	void LateUpdate () 
	{
		myTrans.sizeDelta = new Vector2(Mathf.Max(Width, scroller.rect.width),myTrans.sizeDelta.y);
	}
}
