/*
 * Holds an actor's personalities and picks which one is in use. Awake clones each listed prefab,
 * points each clone at the actor on this object, and rebuilds the list with the actor's own
 * Personality first, followed by the clones. SetPersonality sets the _Use flags and
 * activePersonality returns the first flagged entry. LateUpdate keeps the clones active only while
 * the actor is alive.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class ActorPersonalities : MonoBehaviour
    {
        public List<Personality> personalities = new List<Personality>();

        private SmartsuitStudioActor actor;

        public Personality activePersonality
        {
            get
            {
                // The first match in list order wins, so the actor's own entry is preferred when
                // several are flagged. Returns null when none are flagged.
                foreach (var personality in this.personalities)
                {
                    if (personality._Use)
                    {
                        return personality;
                    }
                }

                return null;
            }
        }

        public void SetPersonality(Persona persona)
        {
            foreach (var personality in this.personalities)
            {
                // Every entry is assigned, so entries of other personas are cleared, and several
                // entries sharing a persona all end up flagged.
                personality._Use = personality.persona == persona;
            }
        }

        public Personality GetPersonalityByTarget(SkeletonTarget target)
        {
            foreach (var personality in this.personalities)
            {
                if (target == personality.target)
                {
                    return personality;
                }
            }
            return null;
        }

        private void Awake()
        {
            this.actor = this.GetComponent<SmartsuitStudioActor>();
            List<Personality> arr = new List<Personality>();
            foreach (var p in this.personalities)
            {
                var arrp = Instantiate(p.gameObject);
                arrp.GetComponent<Personality>().actor = this.actor;
                if (arrp.GetComponent<AnimatorCopyPoseFiltered>())
                {
                    // Clones that copy a pose get the actor's Animator as their source.
                    arrp.GetComponent<AnimatorCopyPoseFiltered>().original = actor.GetComponent<Animator>();
                }
                arr.Add(arrp.GetComponent<Personality>());
            }

            this.personalities.Clear();
            if (this.actor.GetComponent<Personality>())
            {
                this.personalities.Add(this.actor.GetComponent<Personality>());
            }

            this.personalities.AddRange(arr);

            foreach (var p in this.personalities)
            {
                // Only the actor's own Personality starts with use set to true.
                p.use = p.gameObject == this.actor.gameObject;
            }
        }

        private void Start()
        {
        }

        private void LateUpdate()
        {
            foreach (var p in this.personalities)
            {
                // The entry on this object stays active whatever actorAlive is.
                p.gameObject.SetActive(p.gameObject == this.gameObject || this.actor.actorAlive);
            }
        }
    }
}
