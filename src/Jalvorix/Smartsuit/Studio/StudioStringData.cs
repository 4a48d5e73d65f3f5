/*
 * A plain list of string items with nothing to initialize; each StringValuable shows its own
 * value.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	[CreateAssetMenu(fileName = "Strings.Asset", menuName = "Studio/Sources/Strings data", order = 2)]
	public class StudioStringData : StudioDataSource<StringValuable>
	{
		public override void Init()
		{
		}
	}
	
	[Serializable]
	public class StringValuable : IValuable
	{
		public string value;

		public string AsValue()
		{
			return value;
		}
	}
}
