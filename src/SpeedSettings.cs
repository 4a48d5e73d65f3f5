/*
 * Toggles a slider wrapper object on and off, keeping speedSliderIsShown in step with its active
 * state.
 */
using UnityEngine;

public class SpeedSettings : MonoBehaviour
{
	public GameObject sliderWrapper;
	private bool speedSliderIsShown;

	void Start()
	{
		this.speedSliderIsShown = false;
	}

	/// <summary>
	/// Flips according to the stored flag, not sliderWrapper's actual active state.
	/// </summary>
	public void ToggleSpeedSliderWrapper()
	{
		if(this.speedSliderIsShown)
		{
			this.HideSlider();
		}
		else
		{
			this.ShowSlider();
		}
	}

	public void HideSlider()
	{
		this.speedSliderIsShown = false;
		this.sliderWrapper.SetActive(false);
	}

	public void ShowSlider()
	{
		this.speedSliderIsShown = true;
		this.sliderWrapper.SetActive(true);
	}

	// Update is called once per frame
	void Update()
	{
		
	}
}
