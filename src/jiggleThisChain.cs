/*
 * At Start, turns this transform and its single-child descendants into a physics chain, then
 * removes itself. Each link gets a Rigidbody, a sphere or capsule collider and a CharacterJoint
 * with symmetric twist limits, connected to its parent's Rigidbody. The chain stops at a bone with
 * zero or several children, or after chainLimit links.
 */
using UnityEngine;

public class jiggleThisChain : MonoBehaviour
{
    public float defaultsize = 0.1f;
    public Vector3 avgOffset = Vector3.zero;
    public float spring = 10.0f;
    public bool gravity = true;
    public float limit = 10.0f;
    public float bounciness = .1f;
    public Vector3 axis = new Vector3(0, 0, 1);
    public Vector3 swing = new Vector3(0, 1, 0);

    public int chainLimit = 10;
    public bool useCylinders = false;

    int count = 0;

    public void Setup()
    {
        Setup(this.transform, defaultsize);
    }

    void Setup(Transform child, float size)
    {
        Rigidbody r = child.gameObject.AddComponent<Rigidbody>();

        // Centres the collider halfway to the only child; with zero or several children the
        // previous link's offset is reused.
        if (child.childCount == 1) avgOffset = child.GetChild(0).localPosition / 2;

        if (useCylinders)
        {
            CapsuleCollider c = child.gameObject.AddComponent<CapsuleCollider>();
            // Direction 2 is the capsule's Z axis.
            c.direction = 2;
            c.radius = size;
            c.center = avgOffset;
            // Spans the offset twice plus both end caps: offset z 0.2 and size 0.1 give a height
            // of 0.6.
            c.height = avgOffset.z * 2 + (size * 2);
        }
        else
        {
            SphereCollider s = child.gameObject.AddComponent<SphereCollider>();
            s.radius = size;
            s.center = avgOffset;
        }

        CharacterJoint j = child.gameObject.AddComponent<CharacterJoint>();
        j.axis = axis;
        j.swingAxis = swing;
        r.angularDrag = 0.1f;
        r.drag = 0.1f;
        r.useGravity = gravity;

        SoftJointLimit lowt = new SoftJointLimit { limit = -limit, bounciness = bounciness };
        j.lowTwistLimit = lowt;

        SoftJointLimit hight = new SoftJointLimit { limit = limit, bounciness = bounciness };
        j.highTwistLimit = hight;

        // For the first link this is the parent of this object; without a Rigidbody there, the
        // joint has no connected body and holds to the world.
        j.connectedBody = child.parent.GetComponent<Rigidbody>();
        j.autoConfigureConnectedAnchor = true;
        count++;

        if(child.childCount == 1 && count < chainLimit)
        {
            Transform nextchild = child.GetChild(0);
            Setup(nextchild, size);
        }
    }

    void Start()
    {
        count = 0;
        avgOffset = Vector3.zero;
        Setup();
        // Only this component is destroyed; the physics components it added stay.
        Destroy(this);
    }
}
