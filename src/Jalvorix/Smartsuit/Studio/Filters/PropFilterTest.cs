/*
 * On each update, puts the chosen prop on the selected hand through the actor's IPropActivator and
 * clears the other hand, unless Both is picked. Not preprocessable.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters {
	[FilterClass("Prop Test", false, 1, true, FilterGroup.NONE, FilterSuitBodyModelMode.NONE, FilterSuitDataMode.NONE)]
	public class PropFilterTest : Filter {

		[FilterParam(Title = "Hand", Options = new string[]{"Left", "Right", "Both"}, SupportsLive = true)]
		public int hand;
		[FilterParam(Title = "Prop", Options = new string[]{"None", "Stick"}, SupportsLive = true)]
		public int propType;

		public PropFilterTest() : base
		() {
		}

		public override bool IsPreprocessable {
			get {
				return false;
			}
		}

		protected override void UpdateAlways() {
			// Hand 0 is left, 1 is right and 2 is both; propType's option index is cast straight
			// to PropType, and any other hand value leaves the sockets unchanged.
			switch(hand) {
			case 0:
				FilteredActor.GetComponent<IPropActivator>().SetProp(PropSocket.LEFT_HAND, (PropType)propType);
				FilteredActor.GetComponent<IPropActivator>().SetProp(PropSocket.RIGHT_HAND, PropType.NONE);
				break;
			case 1:
				FilteredActor.GetComponent<IPropActivator>().SetProp(PropSocket.LEFT_HAND, PropType.NONE);
				FilteredActor.GetComponent<IPropActivator>().SetProp(PropSocket.RIGHT_HAND, (PropType)propType);
				break;
			case 2: 
				FilteredActor.GetComponent<IPropActivator>().SetProp(PropSocket.LEFT_HAND, (PropType)propType);
				FilteredActor.GetComponent<IPropActivator>().SetProp(PropSocket.RIGHT_HAND, (PropType)propType);
				break;
			}
		}
	}
}
