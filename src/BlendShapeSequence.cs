/*
 * Crossfades between neighbouring blend shapes so that the 0–1 `frame` slider plays them as one
 * sequence. It runs in edit mode too, and falls back to this object's SkinnedMeshRenderer when SMR
 * is unset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BlendShapeSequence : MonoBehaviour
{
    public SkinnedMeshRenderer SMR;

    [Range(0, 1)]
    public float frame;
    // Start is called before the first frame update
    void Start()
    {
        if(SMR == null)
        {
            SMR = this.GetComponent <SkinnedMeshRenderer>();
        }   
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (SMR == null) return;

	    float value = (Mathf.Clamp01(frame));

		int count = SMR.sharedMesh.blendShapeCount - 1;
		
        float targetVal = (Mathf.FloorToInt(value * count));
        // With 5 shapes, count is 4, so frame 0.6 gives 2.4: shape 2 gets weight 60, shape 3 gets
        // 40 and every other shape gets 0.
        float ratio = ((value * count) - targetVal) * 100;
        
        float targetVal2 = Mathf.Min(count, targetVal + 1);

        for(int i = 0; i < count+1; i++)
        {
            if(i == targetVal)
            {
                SMR.SetBlendShapeWeight(i, 100 - ratio);
            }else 
            if(i == targetVal2)
            {
                SMR.SetBlendShapeWeight(i, ratio);
            }else
            {
                SMR.SetBlendShapeWeight(i, 0);
            }
        }
    }
}
