/*
 * Each LateUpdate, when copyPoseToCam is set, overwrites this object's pose with the UDP
 * receiver's position and Euler rotation.
 */
using UnityEngine;

public class cameraTransformUDP2 : MonoBehaviour {
    public UDPreceiverST2 UDP;
    public bool copyPoseToCam;

    void Start()
    {

    }

    void LateUpdate()
    {
        if (copyPoseToCam == true)
        {
            transform.position = UDP.getPosition();
            transform.rotation = Quaternion.Euler(UDP.getRotation());
        }
    }
}
