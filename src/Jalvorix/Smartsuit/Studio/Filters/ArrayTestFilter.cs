/*
 * Test filter that fills a 30-element Vector3 array on first start and saves it for playback
 * actors. On later starts it logs each stored element's x.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters {
	[Serializable]
	[FilterClass("Array Test", false, 0, false, FilterGroup.NONE, FilterSuitBodyModelMode.NONE, FilterSuitDataMode.NONE)]
	public partial class ArrayTestFilter : Filter {

		public ArrayTestFilter()
		{
			privateVector = Vector3.one;
		}
		protected override void Start() {
			if(v3Array == null) {
				Debug.Log("initializing v3array");
				v3Array = new Vector3[30];

				// Element i becomes (i, i, i); for example, index 3 is (3, 3, 3).
				for (int i = 0; i < 30; i++) {
					v3Array[i].x = i;
					v3Array[i].y = i;
					v3Array[i].z = i;
				}

				if(FilteredActor.Actor.isPlayback)
					Save();

				Debug.Log("Saved as well...");
			}
			else
			{
				foreach(var z in v3Array)
				   Debug.Log(z.x);
			}
		}
	}
}
