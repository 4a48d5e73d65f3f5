/*
 * Data source of actors stored as hub IDs rather than actor references. Each entry's value is its
 * hub ID, and the actor is looked up again on every access; Init sets nothing up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "Actors.Asset", menuName = "Studio/Sources/Actors data", order = 2)]
    public class DataSourceActors : StudioDataSource<SmartsuitStudioActorValuable>
    {
        public override void Init()
        {
        }
    }

    [System.Serializable]
    public class SmartsuitStudioActorValuable : IValuable
    {
        /// <summary>
        /// Looks up a playback actor by name with hubID on each access, so the result follows
        /// whichever actor ActorsManager currently returns for that ID.
        /// </summary>
        public SmartsuitStudioActor Actor
        {
            get
            {
                return ActorsManager.I.GetPlaybackByName(hubID);
            }
        }

        public string hubID;

        public string AsValue()
        {
            return hubID;
        }

        public static List<SmartsuitStudioActorValuable> CreateFromRange(IEnumerable<SmartsuitStudioActor> actors)
        {
            List<SmartsuitStudioActorValuable> l = new List<SmartsuitStudioActorValuable>();
            foreach (var actor in actors)
            {
                l.Add(Create(actor));
            }
            return l;
        }
        /// <summary>
        /// Only the hub ID is copied; the actor itself is not kept.
        /// </summary>
        public static SmartsuitStudioActorValuable Create(SmartsuitStudioActor actor)
        {
            SmartsuitStudioActorValuable sssv = new SmartsuitStudioActorValuable();
            sssv.hubID = actor.HubID;
            return sssv;
        }
    }
}
