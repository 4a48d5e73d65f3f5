/*
 * Turns a point in the unit disc, or a dial angle, into weights for a ring of named shapes sent to
 * HighLevelBlendShaper. Update clamps position, then syncs dial and position one way or the other
 * depending on usePosition, then runs setValues and applyValues. BlendToAngle sets up a move
 * toward a point on the circle, and doBlend, called each frame, carries it out.
 */
using UnityEngine;

[RequireComponent (typeof(HighLevelBlendShaper))]
[ExecuteInEditMode]
public partial class Circumplex : MonoBehaviour
{
	public HighLevelBlendShaper blendshaper;

	public string[] circumference = new string[]{"Ecstasy","Admiration","Terror","Amazement","Grief","Loathing","Rage","Vigilance"};
    
	[Range(0,1)]
	public float dial;
	public float length;
    public float[] values;
    public Vector2 position;
	public bool usePosition = true;

    Vector2 blendstart;
    Vector2 blendtarget;
    float blendtransition;
    float blendtime;

    void setValues()
    {
        if(values==null || values.Length != circumference.Length)
            values = new float[circumference.Length];
        
        for(int i = 0 ; i < values.Length; i ++)
        {
            // Each entry gets a triangular weight that peaks where dial*count equals its index:
            // with 8 names and dial 0.3, entries 2 and 3 get 0.6 and 0.4 and the rest get 0.
            values[i] = Mathf.Max(0,1-Mathf.Abs(i - (dial*values.Length) ) );
        }
        // Wraps the ring: at dial 0.95 (7.6 of 8) the last entry and the first both get 0.6.
        values[0] = Mathf.Max(values[0],Mathf.Max(0,1-Mathf.Abs(values.Length- (dial*values.Length)) ));
        
    }
    
    void setPositionFromAngle(float angle)
    {
        position = (Quaternion.AngleAxis(angle,Vector3.forward) * Vector2.up);
    }
    
    void applyValues()
    {
        if(blendshaper == null)
            return;
        
        if(circumference.Length != values.Length)
            return;
        
        for(int i = 0 ; i < circumference.Length ; i++)
            blendshaper.setShape(circumference[i] , values[i] * length);
    }



    void tfromPosition()
    {
        // Update clamps position, so this stays in 0..1, and applyValues scales every weight by
        // it.
        length = position.magnitude;
        var normalizedPosition = position.normalized;

        float dY = Vector2.Dot( Vector2.up, normalizedPosition);                                 // How far from the dead center of    UP
        float dX = Vector2.Dot( Vector2.left, normalizedPosition);                             // how far to one side or other of    LEFT
        // The angle from up is scaled to turns and signed by the side, so Repeat maps the
        // left side to 0..0.5 and the right to 0.5..1, as setPositionFromAngle(dial * 360) does.
        float a = Mathf.Acos(dY) * Mathf.Rad2Deg/360 * Mathf.Sign(dX);

        dial = Mathf.Repeat(a,1);
    }
   
    void Update()
    {
        	position = Vector2.ClampMagnitude(position,1);
			if(usePosition)
			{
                tfromPosition();
			}else
			{
                setPositionFromAngle(dial * 360);
                length = 1;
			}
			setValues();
			applyValues();
        

    }
    
    //======================
    // Blender

	public void BlendToAngle(float angle , float time = 1.0f)
	{
        blendstart = position;
        blendtarget = Quaternion.AngleAxis(angle, Vector3.forward) * Vector2.up;
        blendtransition = time;
        blendtime = time;
		usePosition = true;
	}

	public void doBlend()
	{
        blendtime -= Time.deltaTime;
        // Rises from 0 to 1 as blendtime counts down: with time 1, after 0.25 s it is 0.25.
        var blend = Mathf.InverseLerp(blendtransition, 0, blendtime);
        // The straight path cuts inside the circle, so length dips mid-blend, down to 0 halfway
        // between opposite angles.
        position = Vector3.Lerp(blendstart,blendtarget,blend);			
	}

}
