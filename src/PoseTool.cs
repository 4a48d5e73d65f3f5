/*
 * Stores and recalls two pose assets on this object's hierarchy. Each frame it applies the first
 * pose fully and then blends toward the second.
 */
using UnityEngine;

public class PoseTool : MonoBehaviour
{
    public PoseAsset pose;
    public PoseAsset pose2;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void storepose(int n)
    {
        if(n==0)
            pose.StoreHiearchy(transform);
        else
        if(n==1)
            pose2.StoreHiearchy(transform);
    }

    public void recallpose(int n)
    {
        Transform [ ] children = transform.GetComponentsInChildren
                    <Transform>();
                
        if(n==0)
            pose.setSelection( children );
        else
        if(n==1)
            pose2.setSelection( children );
    }


    // Update is called once per frame
    void Update()
    {
        // PingPong runs from 0 to 1 and back every 2 seconds; resetting to pose first keeps the
        // blend from building up frame after frame.
        float hashalf = Mathf.PingPong(Time.time, 1);
            Transform [ ] children = transform.GetComponentsInChildren
                    <Transform>();
            
            pose.setSelection( children ); 
            pose2.setSelection( children , hashalf );
    }


}
