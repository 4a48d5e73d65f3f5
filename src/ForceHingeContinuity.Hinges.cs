/*
 * Declares two hinge vectors, hinge and lowerhinge, for ForceHingeContinuity.
 */
using UnityEngine;

public partial class ForceHingeContinuity
{
    Vector3 hinge;
    Vector3 lowerhinge;
}
