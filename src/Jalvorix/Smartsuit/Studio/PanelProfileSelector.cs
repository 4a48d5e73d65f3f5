using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio{
    public class PanelProfileSelector : StudioPanel {

        public static PanelProfileSelector I;
        public StudioPanel longPressContainer;
        public BodyModel profile;
        public SmartsuitActor actor;

        public ProfileView profileview;

        public PanelRegionManager.PanelHook bodypanelhook;

        void Awake()
        {
            // The last instance to wake becomes the shared instance, and it starts out hidden.
            I = this;
            HidePanel();
            if(profileview == null)
            {
                profileview = GetComponent<ProfileView>();
            }
        }

        void Update()
        {
        }
        
        public override void Buzz()
        {

        }

        public override void ShowPanel(){
            base.ShowPanel();
        }

        public void ShowPanel(SmartsuitActor actor)
        {
            this.actor = actor;
            ShowPanel();
            longPressContainer.HidePanel();
            profileview.Refresh();
        }

        public override void HidePanel(bool force = true){
            base.HidePanel();
            longPressContainer.HidePanel();

        }

        public void ApplyToSuit()
        {
            Body before = profile.body;
        
            // The success callback ignores the returned body and applies the body that was
            // captured before the call.
            actor.ApplyBodyDimensions(before, (bodyBack) =>
            {
                setBody(actor, before); 
                }, () =>
                {
                    Debug.LogError("Apply body dimensions failed.");
                });

            // Closes the panel 0.55 s later without waiting for either callback.
            Invoke("HidePanel", 0.55f);

        }

        public void GetBodyDimensions(SmartsuitActor actor)
        {
            Debug.LogWarning("WHO GOES HERE?");
            // Only logs the outcome; the body that is fetched is discarded.
            actor.GetBodyDimensions((body) =>
            {
                Debug.Log("Body got successfully");
        }, () =>
            {
                Debug.LogWarning("Something went wrong...");
            });

        }

        public void setBody(SmartsuitActor actor, Body body)
        {
            // Needs a ScaleAvatar on the actor. Refresh runs after the body is assigned, so the
            // avatar picks up the new dimensions.
            actor.GetComponent<ScaleAvatar>().AvatarBodyModel.body = body;
            actor.GetComponent<ScaleAvatar>().Refresh();
        }

        public void OpenBodyDimensionsPanel(){
            longPressContainer.HidePanel();
            HidePanel();

            BodyDimensionsPanel.I.ShowPanel(actor, profile);
        }

        public void addProfile()
        {
            HidePanel();
            // A null profile asks the dimensions panel to create a new one.
            BodyDimensionsPanel.I.ShowPanel(actor, null);
        }

    }
}
