/*
 * Registers the first instance as the static Instance. Until a floor is found, it searches the
 * scene each frame for an object named FloorName.
 */
using UnityEngine;
using System.Net.Sockets;

public class JalvorixFloor : MonoBehaviour
{
    public string FloorName;
    public Transform floor;
    public Transform[] Walkers;
    public static JalvorixFloor Instance;


    // Use this for initialization
    void Start()
    {
        if (Instance == null) { Instance = this; }
    }

    // Update is called once per frame
    void Update()
    {
        // Once floor is set, both the search and the snap stop, so each walker is copied onto the
        // floor's position and rotation only on the frame the floor is found.
        if (floor == null)
        {
            GameObject findingFloor = GameObject.Find(FloorName);
            if (findingFloor != null)
            {
                floor = findingFloor.transform;

                for(int i=0;i<Walkers.Length;i++)
                {
                    Walkers[i].position = floor.position;
                    Walkers[i].rotation = floor.rotation;
                }
            }
        }
    }
}
