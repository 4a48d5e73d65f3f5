/*
 * ObjectsVisibilityByState passes only when every listed state passes, and it passes when the list
 * is empty.
 */
using UnityEngine;

public class ObjectsVisibilityByState : ScriptableObject
{
	public StudioGlobalState[] states;

	public bool Pass()
	{
		foreach (var state in states)
		{
			if (!state.Pass())
			{
				return false;
			}
		}

		return true;
	}
}

public abstract class StudioGlobalState : ScriptableObject
{
	public abstract bool Pass();
}
