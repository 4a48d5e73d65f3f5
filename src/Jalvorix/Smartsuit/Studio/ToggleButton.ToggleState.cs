/*
 * ToggleState holds the serialized settings for one state of a toggle. Activate first invokes the
 * UnityEvent if it is assigned, then executes each generic action in array order.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public partial class ToggleButton : MonoBehaviour
	{
		[Serializable]
		public partial struct ToggleState
		{
			public Sprite icon;
			public Color color;
			public string tooltip;
			public CompareState[] silentStateTrigger;
			public UnityEngine.Events.UnityEvent OnActivate;
			public GenericAction[] onActivateGeneric;

			public void Activate()
			{
				if (OnActivate != null)
					OnActivate.Invoke();
				
				foreach (var g in onActivateGeneric)
					g.Execute();
			}
		}
	}
}
