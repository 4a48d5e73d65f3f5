/*
 * Draws this object's forward, its up and a flattened heading as debug rays every frame, without
 * changing anything.
 */
using UnityEngine;

public class makeforward : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Vector3 forward = transform.forward;
        Vector3 up = transform.up;
        float dot = Vector3.Dot(forward,Vector3.up);

        Debug.DrawRay(transform.position,forward,Color.blue);
        Debug.DrawRay(transform.position,up,Color.green);

        // Forward pointing straight up gives -1, level gives 0 and straight down gives 1; at ±1
        // the lerp takes ±up instead of forward, so the flattened heading comes from the up axis.
        float angle = (Mathf.Acos(dot) / Mathf.PI - 0.5f)*2;
        Vector3 newforward = forward;
        float sign = Mathf.Sign(angle);
        newforward = Vector3.Lerp(forward,up*sign,angle*sign);
        newforward.y = 0;
        newforward.Normalize();

        Debug.DrawRay(transform.position,newforward,Color.magenta);

    }
}
