/*
 * Steps a transform by moveScale along world up, down, left or right on each key press. This
 * happens only on the local player's instance and only while KeyState.KeyEdit is false. Start
 * targets this object's own transform when no other is set.
 */
using UnityEngine;
using UnityEngine.Networking;

using Jalvorix;

public class kbmove : NetworkBehaviour
{
    public Transform movable;

    public KeyCode upkey = KeyCode.UpArrow;
    public KeyCode downKey = KeyCode.DownArrow;
    public KeyCode leftKey = KeyCode.LeftArrow;
    public KeyCode rightKey = KeyCode.RightArrow;

    public float moveScale = 1;
    void Start()
    {
        if(movable==null)
        {
            movable = transform;
        }
    }

    void Update()
    {
        if (isLocalPlayer)
        {
            // GetKeyDown is true only in the frame a key goes down, so holding a key moves one
            // step. Keys pressed in the same frame add up: up and right with moveScale 1 move by
            // (1, 1, 0).
            if (!KeyState.KeyEdit && Input.GetKeyDown(upkey))
            {
                movable.position += Vector3.up * moveScale;
            }
            if (!KeyState.KeyEdit && Input.GetKeyDown(downKey))
            {
                movable.position += Vector3.down * moveScale;
            }
            if (!KeyState.KeyEdit && Input.GetKeyDown(leftKey))
            {
                movable.position += Vector3.left * moveScale;
            }
            if (!KeyState.KeyEdit && Input.GetKeyDown(rightKey))
            {
                movable.position += Vector3.right * moveScale;
            }
        }
    }
    private void UNetVersion()
    {
    }
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool dirty = false;
        return dirty;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
