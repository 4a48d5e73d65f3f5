/*
 * Base for palettes a ColorPicker can hold: Attach stores the picker and sets attached from
 * whether it is null, then calls the picker's pickup and this pickup, or only drop when released.
 */
using UnityEngine;

//This is meant to be extended by other palettes.
public class Colorpalette : MonoBehaviour
{

	[HideInInspector] public bool attached;
	public ColorPicker picker;
	public bool colorObject;
	public float blend;
	public bool freeze;
	public ColorPicker[] bannedPickers;
	public Color color;
	protected Vector3 pickpos, velocity, lastpos;
	public bool isBanned(ColorPicker test)
	{
		// A frozen palette refuses every picker before the banned list is checked.
		if (freeze) return true;
		for (var i = 0; i < bannedPickers.Length; i++)
		{
			if (bannedPickers[i] == test)
			{
				return true;
			}
		}
		return false;
	}
	// Use this for initialization
	protected void Start()
	{
		attached = false;
		if (colorObject && GetComponent<Renderer>() != null)
		{
			GetComponent<Renderer>().material.color = color;
		}
	}

	public void Attach(ColorPicker pick)
	{

		picker = pick;
		attached = (pick != null);
		if (attached)
		{
			pick.pickup(this);
			pickup();
		} else
		{
			drop();
		}
	}
	public virtual void pickup()
	{

	}
	public virtual void drop()
	{

	}

	public void OnDestroy()
	{
		ColorPicker.updatePalleteList();
	}

	void Update()
	{
	}
}
