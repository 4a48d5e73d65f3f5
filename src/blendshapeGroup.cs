/*
 * Holds a named set of shape weights and adds them, scaled by blend, onto a base array of equal
 * length; missing or mismatched arrays change nothing.
 */
using UnityEngine;


[System.Serializable]
public class blendshapegroup {
    public string name;

    [SerializeField, HideInInspector] private float[] shapes;
    public bool stored
    {
        get { return ( shapes != null && shapes.Length > 0 ) ; }
    }

    [Range(0,1)]
    public float blend = 0;
    
    public void storeShapes(float [ ] copyshapes)
    {
        // Keeps the caller's array itself, not a copy.
        shapes = copyshapes ;
    }

    public void blendinshape(/*modify*/ref float[ ] baseshapes)
    {
        if(baseshapes == null || shapes == null)
            return;
        if(shapes.Length != baseshapes.Length)
            return;
        
        for (int i = 0; i < baseshapes.Length; i++)
        {
            baseshapes[ i ] += shapes[ i ] * blend;                
        }

    }

}
