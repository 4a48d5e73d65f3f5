using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets this rect's height to the sum of its direct children's heights every frame, in place of the
/// ContentSizeFitter it disables.
/// </summary>
public class ContentSizeFitterForced : MonoBehaviour
{

	RectTransform rectTrans;
	// Use this for initialization
	void Start()
	{
		rectTrans = GetComponent<RectTransform>();
		GetComponent<ContentSizeFitter>().enabled = false;
	}

	// Update is called once per frame
	void LateUpdate()
	{
		float h = 0;
		for (int i = 0; i < rectTrans.childCount; i++)
		{
			// The cast throws if any child lacks a RectTransform.
			var child = (RectTransform)rectTrans.GetChild(i);
			h += child.rect.height;
		}

		rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, h);
	}
}
