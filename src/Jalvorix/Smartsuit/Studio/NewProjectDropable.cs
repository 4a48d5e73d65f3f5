/*
 * Collects profile heads that are dropped onto this object and keeps their profile uuids as the
 * list of default profiles. The static ProfileHead.dragHead is the shared state: Update reads it
 * to highlight the outline while a drag is in progress, and OnDrop adopts it. Reset destroys the
 * adopted heads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class NewProjectDropable : MonoBehaviour, IDropHandler
    {
        public Transform profilesContainer;
        private Outline outline;

        public float droppedSize = 32f;

        private List<ProfileHead> heads = new List<ProfileHead>();

        void Start()
        {
            outline = GetComponent<Outline>();

        }

        void Update()
        {

            // Turns the outline light grey for as long as any head is being dragged, showing that
            // this is a drop target.
            outline.effectColor = ProfileHead.dragHead ? Colors.LightGrey : Colors.White;

        }

        /// <summary>
        /// Builds a new list on each read, in the order the heads were dropped.
        /// </summary>
        public List<string> defaultProfiles 
        {
            get 
            {
                List<string> profiles = new List<string>();

                foreach (ProfileHead profileHead in heads)
                {
                    profiles.Add(profileHead.profile.uuid);
                }
                return profiles;
            }
        }

        public void OnDrop(PointerEventData eventData)
        {

            if (ProfileHead.dragHead)
            {
                // Compares by profile uuid, so a second drop of the same profile is ignored.
                bool notContains = true;
                foreach(ProfileHead head in heads)
                {
                    if(head.profile.uuid == ProfileHead.dragHead.profile.uuid)
                        notContains = false;
                }

                if(notContains)
                {

                    // Sets droppedOK so the head can tell that it was accepted here.
                    ProfileHead.dragHead.droppedOK = true;
                    ProfileHead.dragHead.SetSizeAndText(new Vector2(droppedSize, droppedSize), 1, 11 );
                    ProfileHead.dragHead.transform.SetParent(profilesContainer);
                    heads.Add(ProfileHead.dragHead);

                }
            }

        }

        public void Reset()
        {
            foreach(ProfileHead h in heads)
            {
                // Unity's bool check skips heads whose objects have already been destroyed
                // elsewhere.
                if(h )
                    Destroy(h.gameObject);
            }
            heads.Clear();

        }

    }
}
