 /*
  * Prompts for a profile whenever a live suit actor is still on a default profile, meaning its
  * body's profile name fails TestProfileName. ActorInNeed re-scans the live actors on each access,
  * and Update uses it every frame to word the heading and to place the panel next to that actor's
  * diagnostics panel, or off screen when there is none. Refresh rebuilds clickable profile heads
  * from the current project file's default profile UUIDs, and a click applies that profile's body
  * to whichever actor is in need at click time. Skipping, or opening the selector, adds the actor
  * to skippedActors, which hides it from ActorInNeed until it stops being alive.
  */
 using System.Collections.Generic;
 using System.Linq;
 using Jalvorix.Studio;
 using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
	public class DefaultProfilePanel : MonoBehaviour {
		private List<ProfileHead> heads = new List<ProfileHead>();
		public SolutionReference currentSolution;
		public ProjectFileReference currentProjectFile;

		public float distFromTarget = -10;
		public float vDistFromTarget = 5;

		public Transform profileContainer;
		public ProfileHead profileHead;
        public Text otherProfile;
        public Text heading;

        public string selectProfileTxt = "Select profile";
        public string otherProfileTxt = "Someone else";

        public Vector2 bigDimensions = new Vector2();
        public Vector2 smallDimensions = new Vector2();
        public static string VALID_PROFILE_CHARACTERS = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_";

        /// <summary>
        /// Only the first character is checked: "" and "-abc" fail, while "_abc" and "7x" pass
        /// whatever follows.
        /// </summary>
        public bool TestProfileName(string profileName)
        {
            return !(profileName.Length == 0 || (!VALID_PROFILE_CHARACTERS.Contains(
                profileName[0].ToString())));
        }
        
        public void OnSaveProjectFile(Jalvorix.Studio.Solution solution, Jalvorix.Studio.ProjectFile file)
        {
            // Refreshes only when the saved solution is the current one, matched by path; with no
            // current solution nothing happens.
            if (currentSolution.Value != null && solution.path == currentSolution.Value.path)
            {
                Refresh();
            }
        }

        public void OnSelectSolution(Jalvorix.Studio.Solution solution)
        {
            Refresh();
        }
        
        private SmartsuitStudioActor ActorInNeed
        {
            get
            {
                // Returns the first actor in liveActors order that is not skipped, has TTL above
                // 0, is not initializing, has an initialization timestamp more than 2 s old, and
                // whose profile name fails TestProfileName; otherwise null.
                foreach (var actor in ActorsManager.I.liveActors)
                {
                    if (skippedActors.Contains(actor))
                        continue;
                    if (actor.TTL > 0 && !actor.initializationState.Initializing && Time.time - actor.initializationState.timestamp > 2) {
                        var body = actor.GetComponent<ScaleAvatar>().AvatarBody;

                        if (!TestProfileName(body.ProfileName))
                        {
                            return actor;
                        }
                    }
                   
                }
                return null;
            }
        }

        public int profileSize = 32;
        void Refresh()
        {
            // Old heads are destroyed first, so each refresh shows one head per UUID that resolves
            // to a profile.
            foreach (var entry in heads)
            {
                Destroy(entry.gameObject);
            }

            heads.Clear();
            foreach(var profileUUID in currentProjectFile.Value.defaultProfileNames)
            {
                var profile = StoreWarehouse.Get<StoreBodyModel>().GetProfileByUUID(profileUUID);
                // UUIDs that have no matching profile in the store are skipped without a head.
                if(profile == null) {
                    continue;
                }
                var newHead = Instantiate<ProfileHead>(profileHead);

                newHead.Init(profile,false);
                newHead.SetSizeAndText(new Vector2(profileSize,profileSize),1,11);
                newHead.OverrideOnClick((ProfileHead h) =>
                {
                    // ActorInNeed is evaluated when the head is clicked, not when it is built, so
                    // the body goes to the actor that is in need at that moment.
                    ActorInNeed.ApplyBodyDimensions(h.profile.body,(Body bodyBack)=>
                    {
                        Debug.Log("Suit assigned successfully");
                    },()=>
                    {
                        Debug.LogError("Failed to apply dimensions to  body in need.");
                    });
                    
                });
                newHead.transform.SetParent(profileContainer);
                newHead.GetComponent<RectTransform>().sizeDelta = new Vector2(profileSize,profileSize);
                heads.Add(newHead);
            }



	        // With no heads the panel shrinks to smallDimensions and the other-profile text reads
	        // selectProfileTxt.
	        otherProfile.text = heads.Count == 0 ? selectProfileTxt : otherProfileTxt;	        
	        GetComponent<RectTransform>().sizeDelta = heads.Count == 0 ? smallDimensions : bigDimensions;
        }

        public void setBody(Body body)
        {
            BodyModel bodyE = new BodyModel();
            bodyE.body = body;
            
            // Expects an actor in need; with none, ActorInNeed is null and the GetComponent call
            // throws.
            var scaleAvatar = ActorInNeed.GetComponent<ScaleAvatar>();
            scaleAvatar.AvatarBodyModel.body = body;
            scaleAvatar.Refresh();
        }
        
        void Update()
        {
            // Dead actors are collected first and removed afterwards, because removing from
            // skippedActors while enumerating it would throw.
            List<SmartsuitStudioActor> toRemoveSkipped = new List<SmartsuitStudioActor>();
            foreach (var actor in skippedActors)
            {
                if (!actor.actorAlive)
                {
                    toRemoveSkipped.Add(actor);
                }
            }

            foreach (var handled in toRemoveSkipped)
            {
                skippedActors.Remove(handled);
            }

            var actorNeed = ActorInNeed;
            if (actorNeed)
            {
                var id = actorNeed.HubID;
                // Control characters are stripped from the hub ID; if nothing is left, the heading
                // omits the name.
                var name = new string(id.Where(c => !char.IsControl(c)).ToArray());
                if (string.IsNullOrEmpty(name))
                {
                    heading.text = "Smartsuit is using the default profile. Who is in this Smartsuit?";
                }
                else
                {
                    heading.text = "Smartsuit " + name + " is using the default profile. Who is in this Smartsuit?";
                }
                var panel = DiagnosticsPanel.GetLivePanel(actorNeed);
                if (panel)
                {
                    // With the defaults distFromTarget -10 and vDistFromTarget 5, the panel sits
                    // 10 units right of and 5 below the diagnostics panel.
                    transform.position = panel.transform.position+new Vector3(-distFromTarget,-vDistFromTarget,0);
                }                    
                else
                {
                    transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
                }
                    
            }
            else
            {
                // With no actor in need the panel is moved far off screen rather than deactivated,
                // so Update keeps running and can bring it back.
                transform.position = new Vector3(-1000,-1000,0);
            }
        }

        public void SkipActor()
        {
            skippedActors.Add(ActorInNeed);
        }

        public void OpenBodyDimensionPanel()
        {
            var actor = ActorInNeed;
            
            var livePanel = DiagnosticsPanel.GetLivePanel(actor);
            if (livePanel)
            {
                livePanel.ShowProfileSelector();
            }
            // The actor is skipped after the selector opens, so this prompt stops targeting it.
            skippedActors.Add(ActorInNeed);
        }
        List<SmartsuitStudioActor> skippedActors = new List<SmartsuitStudioActor>();
	}
}
