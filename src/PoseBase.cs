using UnityEngine;

/// <summary>
/// addToManager and removeFromManager call into this component, so it must sit on the same
/// GameObject.
/// </summary>
[RequireComponent(typeof(PoseManager))]
public class PoseBase : MonoBehaviour, Ipose
{
    public PoseAsset pose;
    public int order;

    protected float blend;

    /// <summary>
    /// orderPose is separate from the order field, and the manager sorts by order.
    /// </summary>
    public float blendPose { get { return blend; } set { blend = value; } }
    public int orderPose { get; set; }

    /// <summary>
    /// A subclass sets blend in UpdateBlend before it is tested here; at blend 0 or with no pose
    /// nothing changes.
    /// </summary>
    public virtual void applyPose(ref Transform[] transforms)
    {
        UpdateBlend();
        if(pose != null && blend > 0 )
            pose.setSelection(transforms, blend);
    }

    protected virtual void UpdateBlend()
    {
    }

    PoseManager poseManager 
        {get { return GetComponent<PoseManager>(); }}

    /// <summary>
    /// Reset runs in the editor when the component is added, so the poser is listed before play
    /// starts.
    /// </summary>
    private void Reset() {
        addToManager();
    }
    
    // Start is called before the first frame update
    void Start()
    {
        addToManager();
    }
    
    private void OnDestroy() {
        removeFromManager();
    }

    public virtual void addToManager()
    {           
        PoseManager pm = poseManager;             
            pm.addPoseToMe(this);                
    }

    public virtual void removeFromManager()
    {                   
        PoseManager pm = poseManager;
            pm.removeMe(this);
    }

    /// <summary>
    /// A change of order also re-sorts a poser that is already listed, as the manager sorts on
    /// every call.
    /// </summary>
    public void setOrder(int neworder)
    {
        order = neworder;
        addToManager();
    }

}
