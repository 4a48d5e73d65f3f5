/*
 * Toggles props attached to five body sockets. Start collects the Prop components under each
 * socket transform and hides them all. SetProp then shows only the props of the requested type at
 * one socket, so Start must have run before SetProp is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class Props : MonoBehaviour, IPropActivator
{
    public Transform leftHand;
    public Transform rightHand;
    public Transform head;
    public Transform leftFoot;
    public Transform rightFoot;

    Dictionary<PropSocket, Prop[]> socketToProps = new Dictionary<PropSocket, Prop[]>();

    void Start()
    {
        InitSocketProps(PropSocket.HEAD, head);
        InitSocketProps(PropSocket.LEFT_HAND, leftHand);
        InitSocketProps(PropSocket.RIGHT_HAND, rightHand);
        InitSocketProps(PropSocket.LEFT_FOOT, leftFoot);
        InitSocketProps(PropSocket.RIGHT_FOOT, rightFoot);
        DisableAllProps();
    }

    void InitSocketProps(PropSocket socket, Transform trans)
    {
        // A missing transform still gets an empty array, so SetProp on that socket silently does
        // nothing instead of failing the dictionary lookup.
        if (trans)
        {
            socketToProps.Add(socket, trans.GetComponentsInChildren<Prop>());
        }
        else
        {
            socketToProps.Add(socket, new Prop[0]);
        }
    }

    void DisableAllProps()
    {
        foreach(var kvp in socketToProps)
        {
            foreach(var prop in kvp.Value)
            {
                prop.gameObject.SetActive(false);
            }
        }
    }

    public void SetProp(PropSocket socket, PropType type)
    {
        foreach(var prop in socketToProps[socket])
        {
            // Every matching prop is shown, including several at once, and a type with no match
            // hides them all.
            prop.gameObject.SetActive(prop.propType == type);
        }
    }
}
