/*
 * Holds only settings: two actor names chosen from the actor list, both empty by default, and a
 * distance that defaults to 1.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [Serializable]
    [FilterClass("Hand holding")]
    public class HandFilter : Filter
    {
        [FilterParam(Title = "Character 1", Source = FilterParam.SourceType.ACTOR)]
        public string actorName1 = String.Empty;
        [FilterParam(Title = "Character 2", Source = FilterParam.SourceType.ACTOR)]
        public string actorName2 = String.Empty;
        [FilterParam(Title = "Distance")]
        public float distance = 1;

    }

}
