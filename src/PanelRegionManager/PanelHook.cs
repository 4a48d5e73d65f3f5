using UnityEngine;

namespace PanelRegionManager
{
	/// <summary>
	/// Where a panel opens: on its anchor in the UI, moved by the offset. Without an anchor the
	/// panel stays where it is.
	/// </summary>
	[System.Serializable]
	public class PanelHook
	{
		public RectTransform anchor;
		public Vector2 offset;

		public void Align (RectTransform panel)
		{
			if (anchor && panel) {
				panel.position = anchor.position + (Vector3)offset;
			}
		}
	}
}
