/*
 * Initiates every assigned IKLimp once at Start, then solves each one every frame.
 */
using UnityEngine;

public class MonoBehaviourLimp : MonoBehaviour
{
    public IKLimp[] InverseKinematicLimps;

    void Start() 
    {
        foreach(var ikl in InverseKinematicLimps) ikl.Initiate();
    }

    private void Update()
    {
        foreach (var ikl in InverseKinematicLimps) ikl.Solve();
    }
}
