using UnityEngine;

// What PoseManager asks of each poser it orders and applies.
public interface Ipose
{
    float blendPose { get; set; }
    int orderPose { get; set; }
    void applyPose(ref Transform[] transforms);
}
