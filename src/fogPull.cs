/*
 * Before each render of the attached camera, pushes the fog range out by the distance to a
 * smoothed ground point at the center of visible actors. Fog then begins start units and ends end
 * units beyond that point.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public partial class fogPull : MonoBehaviour
{
    public float start = 5f;
    public float end = 12f;
    Vector3 target, smoothtarget, targetvelocity;

    void Start()
    {
        
    }

    /// <summary>
    /// OnPreRender runs only on an object that has a Camera, once per render of that camera.
    /// </summary>
    void OnPreRender()
    {
        findmiddle();
        target.y = 0f;
        // Target jumps are eased with a 1.618-second smooth time. For example, 8 units to the
        // smoothed point gives fog from 13 to 20 with the defaults.
        smoothtarget = Vector3.SmoothDamp(smoothtarget, target, ref targetvelocity, 1.618f);
        float fwd = Vector3.Distance(transform.position, smoothtarget);
        
        RenderSettings.fogStartDistance = fwd + start;
        RenderSettings.fogEndDistance = fwd + end;
    }

    private void findmiddle()
    {
        Vector3 total = Vector3.zero;
        int found = 0;
        float maxdist = 0f;

        foreach (SmartsuitStudioActor actor in ActorsManager.I.liveActors)
        {
            if(actor.actorVisible)
            {
                Vector3 center = actor.CenterOfGravity();
                // Live actors count only within 100 units of the origin, and playback actors
                // within 10000.
                if (center.magnitude < 100f)
                {
                    maxdist = Mathf.Max(maxdist, Vector3.Distance(transform.position, center));
                    found++;
                    total += center;
                }
            }
        }
        foreach (SmartsuitStudioActor actor in ActorsManager.I.playbackActors)
        {
            if (actor.actorVisible)
            {
                Vector3 center = actor.CenterOfGravity();
                if (center.magnitude < 10000f)
                {
                    maxdist = Mathf.Max(maxdist, Vector3.Distance(transform.position, center));
                    found++;
                    total += center;
                }
            }
        }

        if (found > 0)
        {
            total /= found;
            target = total;
        }
        else
        {
            // With no qualifying actor the target is forward × start as a point from the world
            // origin, later flattened to y = 0.
            target = transform.forward * start;
        }
    }
}
