/*
 * Proposes a random three-character hub ID at start. On apply, it copies that ID into the suit
 * name and calls HubInterface's TryWrite. When TryWrite's callback runs, it waits two frames and
 * then calls TryGet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvorix.Smartsuit.Usb;

public class UpdateHubIDPanel : MonoBehaviour
{
    public StringVariable newHubId;
    public StringVariable suitname;

    string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

    void Start()
    {
        Screen.SetResolution(460, 100, false);
        RandomizeID();
    }

    public void RandomizeID()
    {
        var id = string.Empty;
        // Three draws from the 36-character set, so repeats such as "A0A" are possible.
        for (int i = 0; i < 3; i++)
            id += characters[Random.Range(0, characters.Length)];
        newHubId.Value = id;
    }


    public void ApplyID()
    {
        suitname.Value = newHubId.Value;
        HubInterface.I.TryWrite(success =>
        {
            //let it apply and wait and then read again
            StartCoroutine(ReadAgain());
        });

    }
    IEnumerator ReadAgain()
    {
        // Two null yields wait two frames before TryGet, which is passed null instead of a
        // callback.
        yield return null;
        yield return null;
        HubInterface.I.TryGet(null);
    }
}
