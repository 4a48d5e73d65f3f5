/*
 * Actor data source that mirrors ActorsManager's playback actors. Init rebuilds the list and
 * subscribes to OnActorPlaybackReserected and OnActorPlaybackDied. Each of those events rebuilds
 * the whole list from scratch and signals a data change. Every Init call adds another pair of
 * subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "PlaybackActors.Asset", menuName = "Studio/Sources/Playback Actors data", order = 2)]
    public class DataSourcePlaybackActors : DataSourceActors
    {
        protected override bool RequireInitialize => true;

        public override void Init()
        {
            // Init refills the list but, unlike the event handlers, does not signal a data change.
            Clear();
            _data.AddRange(SmartsuitStudioActorValuable.CreateFromRange(ActorsManager.I.playbackActors));
            ActorsManager.I.OnActorPlaybackReserected += I_OnActorPlaybackReserected;
            ActorsManager.I.OnActorPlaybackDied += I_OnActorPlaybackDied;
        }

        private void I_OnActorPlaybackDied(SmartsuitStudioActor actor)
        {
            Clear();
            _data.AddRange(SmartsuitStudioActorValuable.CreateFromRange(ActorsManager.I.playbackActors));
            TriggerDataChagne();
        }

        private void I_OnActorPlaybackReserected(SmartsuitStudioActor actor)
        {
            Clear();
            _data.AddRange(SmartsuitStudioActorValuable.CreateFromRange(ActorsManager.I.playbackActors));
            TriggerDataChagne();
        }
    }
}
