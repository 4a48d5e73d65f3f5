/*
 * Keeps this canvas drawn just above the nearest ancestor canvas by setting its sorting order to
 * that canvas's order plus one in every LateUpdate.
 */
using Jalvorix.Smartsuit.Studio.Data.UI;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasOrderUp : MonoBehaviour
	{
		public Canvas myCanvas;
		public Canvas parentCanvas;

		void Start()
		{
			myCanvas = GetComponent<Canvas>();
			// The search starts at the parent so that this object's own canvas is skipped.
			parentCanvas = transform.parent.GetComponentInParent<Canvas>();
		}

		void LateUpdate()
		{
			myCanvas.sortingOrder = parentCanvas.sortingOrder+1;
		}
	}
}
