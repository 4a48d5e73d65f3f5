/*
 * Moves this object each LateUpdate toward the average center of gravity of every visible live and
 * playback actor. The target is flattened to ground height and shifted by offset, and the move is
 * either eased or immediate.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public partial class FollowActorsCenter : MonoBehaviour
{
    public float smooth;
    public Vector3 offset;

    void Start()
    {
        
    }

    void LateUpdate()
    {
        Findmiddle();
    }

    private void Findmiddle()
    {
        Vector3 total = Vector3.zero;
        int found = 0;

        float maxdist = 0f;

        foreach (SmartsuitStudioActor actor in ActorsManager.I.liveActors)
        {
            if(actor.actorVisible)
            {
                found++;
                Vector3 center = actor.CenterOfGravity();
                total += center;
                maxdist = Mathf.Max(maxdist, Vector3.Distance(transform.position, center));
            }
        }
        foreach (SmartsuitStudioActor actor in ActorsManager.I.playbackActors)
        {
            if (actor.actorVisible)
            {
                found++;
                Vector3 center = actor.CenterOfGravity();
                maxdist = Mathf.Max(maxdist, Vector3.Distance(transform.position, center));
                total += center;
            }
        }
        
        // With no visible actor, total stays zero, so the target becomes offset alone.
        if (found > 0)
        {
            total /= found;
            // Height is zeroed after averaging, so the follower rests at offset.y whatever height
            // the actors are at.
            total.y = 0;
        }

        // smooth acts as a time constant. With smooth = 0.5 each frame covers 2 × deltaTime of the
        // remaining gap, about 0.033 at 60 fps. Lerp clamps t at 1, so a very small smooth also
        // snaps; zero or negative snaps directly.
        if (smooth > 0)
        {
            transform.position = Vector3.Lerp(transform.position, total + offset, (1 / smooth) * Time.deltaTime);
        }
        else
        {
            transform.position = total + offset;
        }
    }
}
