/*
 * Holds Monkey's array of collider-and-point sets and a position.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    public partial class Monkey
    {
        Physics.ColliderandPoint[] collidersets;
        Vector3 monkeyPosition;
    }
}
