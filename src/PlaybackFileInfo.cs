/*
 * A component with empty Start and Update; attaching it changes nothing.
 */
using UnityEngine;

public class PlaybackFileInfo : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
