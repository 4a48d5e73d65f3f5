/*
 * Drives an image button through a list of states, each giving a sprite, color and tooltip, and
 * stepping past the last state wraps to the first. State applies a state's visuals, calls its
 * Activate and raises OnChange, while SilentState only applies the visuals. In play mode,
 * LateUpdate polls the states' triggers each frame and silently selects the first state with a
 * passing trigger.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{
	[ExecuteInEditMode]
	public partial class ToggleButton : MonoBehaviour {

		private Tooltip tooltip;

		[SerializeField]
		public ToggleEvent OnChange;

		[SerializeField]
		private int currentState;

		public System.Collections.Generic.List<ToggleState> _states = new System.Collections.Generic.List<ToggleState>();

		public int State{
			get{
				return currentState;
			}

			set{
				currentState = value;

				// Any out-of-range value becomes 0: with three states, Toggle from 2 gives 3,
				// which wraps to 0.
				if(currentState<0)
				{
					currentState = 0;
				} else if(currentState>=_states.Count)
				{
					currentState = 0;
				}

				if(_states.Count>0)
				{
					bgImg.sprite = _states[currentState].icon;
					bgImg.color = _states[currentState].color;
					SetTooltip(_states[currentState].tooltip);
					_states[currentState].Activate();
				}

				if(OnChange!=null)OnChange.Invoke(currentState);
			}
		}

		public int SilentState{
			get{
				return currentState;
			}

			set{
				currentState = value;

				if(currentState<0)
				{
					currentState = 0;
				} else if(currentState>=_states.Count)
				{
					currentState = 0;
				}

				if(_states.Count>0)
				{
					bgImg.sprite = _states[currentState].icon;
					bgImg.color = _states[currentState].color;
					SetTooltip(_states[currentState].tooltip);
				}
			}
		}

		public Image bgImg;

		public bool setStateOnStart;

		public void Toggle()
		{
			State++;
		}

		void Start()
		{
			if(!tooltip)
			{
				tooltip = GetComponent<Tooltip>();
			}
			if(setStateOnStart)
			{
				bgImg.sprite = _states[currentState].icon;
				bgImg.color = _states[currentState].color;
				SetTooltip(_states[currentState].tooltip);
				_states[currentState].Activate();
			}
		}
		void SetTooltip(string tip){
			// An empty tip leaves the previous tooltip text in place.
			if(tooltip && tip != string.Empty)
			{
				tooltip.tip = tip;
			}
		}

		void LateUpdate()
		{
			if(Application.isPlaying)
			{
				bool done = false;
				// The scan stops at the first passing trigger, so earlier states in the list take
				// precedence.
				for(int i = 0;i<_states.Count;i++)
				{
					ToggleState ts = _states[i];
					foreach(CompareState cs in ts.silentStateTrigger)
					{
						if(cs.Pass())
						{
							SilentState = i;
							done = true;
							break;
						}
					}
					if(done)break;
				}
			}
		}

	}


    [System.Serializable]
    public class ToggleEvent : UnityEvent<int>{}
}
