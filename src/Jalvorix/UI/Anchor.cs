/*
 * Serializable anchor whose Target getter finds a RectTransform by GameObject name and caches it
 * when none is stored; side and distance are plain data.
 */
using UnityEngine;

namespace Jalvorix.UI
{
	[System.Serializable]
	public struct Anchor
	{
		public string targetName;

		[SerializeField]
		private RectTransform target;

		public AnchorLock side;
		public float distance;

		public RectTransform Target
		{
			get
			{
				if (!target)
				{
					GameObject targetGO = GameObject.Find(targetName);
					if (targetGO)
					{
						target = targetGO.GetComponent<RectTransform>();
					}
				}

				return target;
			}
		}
	}
}
