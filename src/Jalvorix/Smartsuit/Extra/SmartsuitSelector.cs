/*
 * Builds and refreshes a UI list with one entry per live suit reported by SmartsuitReceiver.I, and
 * lets a clicked entry choose the suit for the actor. Each frame Update clones the template for
 * any suits beyond the existing entries, then colors the entry whose name matches actor.HubID and
 * relabels every entry with name and fps. SetSmartsuit reads the clicked entry's label and passes
 * its first three characters to actor.SetHubId.
 */
using Jalvorix.Smartsuit.Networking;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Extra
{
    //Inspector's example, is a script that let's you change the smartsuit input dynamically for new inputs.
    public class SmartsuitSelector : MonoBehaviour
    {

        public SmartsuitActor actor;
        public GameObject template;
        public Transform container;
        List<GameObject> allOptions = new List<GameObject>();

        // Update is called once per frame
        void Update()
        {

            // Starts at the current entry count, so only suits past the existing entries get a new
            // clone; this code never removes entries when the suit list gets shorter.
            for (int i = allOptions.Count; i < SmartsuitReceiver.I.LiveSuits.Length; i++)
            {
                GameObject newOption = GameObject.Instantiate(template);
                newOption.GetComponentInChildren<Text>().text = SmartsuitReceiver.I.LiveSuits[i].Suitname;
                newOption.transform.SetParent(container);
                newOption.SetActive(true);
                allOptions.Add(newOption);

            }

            for (int i = 0; i < SmartsuitReceiver.I.LiveSuits.Length; i++)
            {
                // Guards against more suits than entries, although the loop above has already
                // added a clone for each.
                if (i < allOptions.Count)
                {
                    if (actor.HubID == SmartsuitReceiver.I.LiveSuits[i].Suitname)
                        allOptions[i].GetComponent<Image>().color = new Color32(77, 227, 163, 255);
                    else
                        allOptions[i].GetComponent<Image>().color = new Color32(255, 255, 255, 255);

                    // The label becomes "name - fps", and SetSmartsuit reads the first three
                    // characters of this text back.
                    allOptions[i].GetComponentInChildren<Text>().text = SmartsuitReceiver.I.LiveSuits[i].Suitname + " - " + SmartsuitReceiver.I.LiveSuits[i].Fps;


                }
            }
        }

        public void SetSmartsuit(GameObject caller)
        {
            // Substring throws if the label is shorter than three characters.
            actor.SetHubId(caller.GetComponentInChildren<Text>().text.Substring(0, 3));
        }

    }
}
