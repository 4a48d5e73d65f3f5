/*
 * Wraps a UI Toggle: when its value changes, the matching generic actions run and then the
 * matching UnityEvent is invoked. Every frame, Update recolors the foreground and background
 * images from the on/off colors and, when a slider is set, moves the foreground across it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio.UI{
	[RequireComponent(typeof(Toggle)),ExecuteInEditMode]
	public partial class StudioToggle : MonoBehaviour {

		private Toggle _toggle;
		public Toggle Toggle{
			get{
				// The Toggle is fetched lazily, so the property works even before Start, including
				// in edit mode.
				if(!_toggle)
				{
					_toggle = GetComponent<Toggle>();
				}

				return _toggle;
			}
		}

		public Image foreground;
		public Image background;
		public Color foregroundOn = Color.white, foregroundOff = Colors.LightGrey, backgroundOn = Colors.Green, backgroundOff = Colors.StudioGrey;

		public RectTransform slider;

		[Header("Generic actions")]
		public GenericAction[] onEnableGenericHandlers;
		public GenericAction[] onDisableGenericHandlers;

		[Header("Reference Actions")]
		public UnityEvent onEnableHandlers;
		public UnityEvent onDisableHandlers;

		void Start()
		{
			Toggle.onValueChanged.AddListener(OnToggleChanged);
		}
		void OnToggleChanged(bool val){
			if(val)
			{
				foreach(GenericAction a in onEnableGenericHandlers)
				{
					a.Execute();
				}
				onEnableHandlers.Invoke();
			}
			else{
				foreach(GenericAction a in onDisableGenericHandlers)
				{
					a.Execute();
				}
				onDisableHandlers.Invoke();
			}
		}
		void Update()
		{
            if(foreground) foreground.color = Toggle.isOn ? foregroundOn : foregroundOff;
			if(background) background.color = Toggle.isOn ? backgroundOn : backgroundOff;

			if(slider && foreground)
			{
				// When on, the foreground sits one slider width to the right (for example 40 units
				// for a 40-wide slider); when off, it sits at its local origin.
				foreground.transform.localPosition = Toggle.isOn ? new Vector2(slider.rect.width,0f) : Vector2.zero;
			}
		}
	}
}
