/*
 * Shows the gizmo only while an actor is assigned, by setting its scale to one or zero every
 * frame; Awake publishes the instance in I.
 */
using Jalvorix.Smartsuit;
using UnityEngine;

public class MoveGizmo : MonoBehaviour
{
    public static MoveGizmo I;

    public SmartsuitActor actor;

    private void Awake()
    {
        I = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (actor)
            transform.localScale = Vector3.one;
        else
            transform.localScale = Vector3.zero;


    }
}
