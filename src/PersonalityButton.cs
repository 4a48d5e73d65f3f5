/*
 * Button bound to one actor and one personality. Init must run before Start, because Start reads
 * the personality's icon; a click applies that persona through the actor's ActorPersonalities
 * component.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PersonalityButton : MonoBehaviour
{
    SmartsuitStudioActor actor;
    Personality personality;
    public Image btnImg;

    public void Init(SmartsuitStudioActor actor, Personality personality)
    {
        this.actor = actor;
        this.personality = personality;
    }

    void Start()
    {

        btnImg.sprite = personality.icon;
    }

    public void SelectActor()
    {
        actor.GetComponent<ActorPersonalities>().SetPersonality(personality.persona);
    }
}
