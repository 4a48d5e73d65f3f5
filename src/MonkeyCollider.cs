/*
 * Builds a Monkey on this transform in Init, called from Start, steps it every LateUpdate and
 * draws its gizmos outside play mode. zeroKey or ZeroPosition zeroes it while the component is
 * enabled, and every path except the gizmo one needs Init to have run first.
 */
using Jalvorix;
using Jalvorix.Smartsuit;
using UnityEngine;

public class MonkeyCollider : MonoBehaviour
{
    public KeyCode zeroKey;

    Monkey monkey;

    void Start()
    {
        this.Init();
    }
    public void Init()
    {
        monkey = new Monkey(transform);
    }
    public void ZeroPosition()
    {
        if (!enabled) return;

        monkey.ZeroPosition();
    }

    public void MonkeyThisPosition()
    {
        monkey.MonkeyThisPosition();
    }

    void LateUpdate()
    {
        if (!KeyState.KeyEdit && Input.GetKeyDown(zeroKey)) {
            ZeroPosition();
        }

        monkey.Update();
    }

    private void OnDrawGizmos()
    {
        if (Application.isPlaying) return;

        if (monkey != null)
        {
            monkey.DrawGizmos();
        }
    }
}
