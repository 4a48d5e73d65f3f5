/*
 * Shows one of two looks, chosen by a shared bool variable. Toggle only flips the variable, and
 * the sprite, color and tooltip are reapplied through the variable's change event, which Start
 * subscribes to and OnDestroy unsubscribes from.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio{
	[ExecuteInEditMode]
	public partial class ToggleButtonBool: MonoBehaviour{
		private Tooltip tooltip;

		public BoolVariable variable;
		public BoolToggleState stateFalse, stateTrue;

		private BoolToggleState CurrentState
        {
            get { return !variable.Value ? stateFalse : stateTrue; }
        }

		public Image bgImg;

		public void Toggle()
		{
			variable.Value = !variable.Value;
		}

		void Start()
		{
			// Until the variable first changes, the image keeps whatever look it already has.
			variable.OnChange.AddListener (OnVariableChange);
			if(!tooltip)
			{
				tooltip = GetComponent<Tooltip>();
			}
		}

		void OnDestroy()
		{
			variable.OnChange.RemoveListener (OnVariableChange);
		}
		
		void OnVariableChange(bool val)
		{
			ApplyState ();
		}

		void ApplyState()
		{
			bgImg.sprite = CurrentState.icon;
			bgImg.color = CurrentState.color;
			SetTooltip(CurrentState.tooltip);
		}

		void SetTooltip(string tip){
			// An empty tip keeps the current tooltip text.
			if(tooltip && tip != string.Empty)
			{
				tooltip.tip = tip;
			}
		}
	}

	[System.Serializable]
	public struct BoolToggleState
	{
		public Sprite icon;
		public Color color;
		public string tooltip;
	}
}
