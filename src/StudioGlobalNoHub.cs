/*
 * Passes whenever the coms list holds at least one item.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

public class StudioGlobalNoHub : StudioGlobalState
{
	public StudioStringData coms;

	public override bool Pass()
	{
		return coms.Count > 0;
	}
}
