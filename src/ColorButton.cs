/*
 * Turns the inherited attached state into edge events each frame: ButtonPressed on the first held
 * frame, ButtonReleased on the first free frame, ButtonDown in between.
 */
using UnityEngine;

public class ColorButton : Colorpalette
{
	bool _buttondown;
	bool _buttonPressed;
	bool _buttonReleased;
	public virtual void ButtonDown()
	{

	}
	public virtual void ButtonPressed()
	{
		Debug.Log("button " + name + " pressed");
	}
	public virtual void ButtonReleased()
	{
		Debug.Log("button " + name + " released");
	}
	void Update()
	{
		if (attached && picker != null)
		{
			// True only on the frame the button goes from up to down.
			_buttonPressed = !_buttondown;
			_buttondown = true;
			_buttonReleased = false;
		} else
		{
			_buttonReleased = _buttondown;
			_buttondown = false;
			_buttonPressed = false;
		}


		if (_buttonPressed)
		{
			ButtonPressed();
		} else if (_buttonReleased)
		{
			ButtonReleased();
		} else if (_buttondown)
		{
			ButtonDown();
		}
	}
}
