using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The actor's name floating above its head while its diagnostics card is hovered.
    /// </summary>
    public class NameLabelBubble : MonoBehaviour
    {
        public Text nameTxt;
        public Vector3 offset = new Vector3(0, 0.35f, 0);

        public void SetActor(SmartsuitStudioActor actor)
        {
            SetActive(true);
            nameTxt.text = actor.HubID;
            var head = actor.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
            transform.position = (head ? head.position : actor.transform.position) + offset;
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }
    }
}
