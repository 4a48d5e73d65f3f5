/*
 * In Start, logs the linked actor's name and creates a Monkey around the actor's transform; each
 * LateUpdate then calls the Monkey's Update.
 */
using Jalvorix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(SmartsuitStudioActor))]
    public class SmartsuitMonkey : SmartsuitLinked<SmartsuitStudioActor>
    {
        Monkey monkey;
        void Start()
        {
            Debug.Log(actor.name);
            monkey = new Monkey(actor.transform);
        }

        // Update is called once per frame
        void LateUpdate()
        {
            monkey.Update();
        }
    }
}
