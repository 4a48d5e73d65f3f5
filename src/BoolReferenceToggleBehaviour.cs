/*
 * Keeps a UI Toggle in two-way sync with a shared bool reference. Each frame the toggle copies the
 * reference's value and turns non-interactable while interactionDisabled is true. User clicks
 * write back to the reference only while interaction is enabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


[RequireComponent(typeof(Toggle))]
public class BoolReferenceToggleBehaviour : MonoBehaviour
{
	public BoolReference boolReference;

	public BoolVariable interactionDisabled;

	Toggle toggle;

	void Start()
	{
		if (boolReference == null || boolReference.variable == null || interactionDisabled == null)
		{
			Debug.LogError("Missing variable and/or interactionDisabled reference");
			enabled = false;
			return;
		}

		// Forces the reference onto its variable instead of a constant, so toggle clicks reach the
		// shared variable.
		boolReference.useConstant = false;

		toggle = GetComponent<Toggle>();
		toggle.onValueChanged.RemoveAllListeners();
		toggle.onValueChanged.AddListener(OnToggleValueChanged);
	}

	void Update()
	{
		toggle.interactable = !interactionDisabled.Value;
		toggle.isOn = boolReference.Value;
	}

	void OnToggleValueChanged(bool value)
	{
		if (!interactionDisabled.Value)
		{
			boolReference.Value = value;
		}
	}

	void OnDestroy()
	{
		toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
	}
}
