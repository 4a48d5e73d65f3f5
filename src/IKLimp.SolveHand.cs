using UnityEngine;

public partial class IKLimp {
    Vector3 upnodeDirection;

    /// <summary>
    /// Reaches for the point given, bending toward UpNode when one is set, else by AngleRoll, as Solve() does for Target.
    /// </summary>
    public void Solve(Vector3 hand) {
        if (UpNode != null) Solve(hand, UpNode.position, true, 0);
        else Solve(hand, AngleRoll);
    }
}
