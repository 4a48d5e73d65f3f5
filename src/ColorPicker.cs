/*
 * Lets an object carrying a color claim a nearby Colorpalette whose hue matches, and makes a
 * Rigidbody-based palette follow the object that claimed it. ColorPicker.setColor turns attach on
 * when the incoming alpha is above 0.1. Update then scans the static pallettes list, which all
 * pickers share, for unattached, unbanned palettes whose hue is within threshold degrees, and
 * calls Attach on the one nearest to Link. It clears attach instead when none qualifies or the
 * nearest is beyond distanceMax. ColorRigid turns kinematic on pickup, eases its pose toward
 * picker.Link over snapTime, and on drop hands its smoothed velocity back to the Rigidbody.
 */
using UnityEngine;

public partial class ColorPicker : MonoBehaviour
{
    //default values
    public float threshold = 25;
    public Color color;
    public Vector3 linkOffset;
 
    public int Hue;
    public int Saturation;
    public float distanceMax;
    public bool attach;
    public Colorpalette pallete;
    public Transform m_link;
    /// <summary>
    /// Falls back to this object's own transform when m_link is unassigned or destroyed, since the
    /// Unity object test is false in both cases.
    /// </summary>
    public Transform Link
    {
        get
        {
            if (m_link) return m_link;
            return transform;
        }

    }
    /// <summary>
    /// Shared by every ColorPicker and filled by updatePalleteList, which is called only from Start
    /// in this file, so the 15-frame refresh happens only when that call is repeated.
    /// </summary>
    public static Colorpalette[] pallettes;
    public static int lastpalletteupdate;

    public void pickup( Colorpalette palet)
    {
        if (pallete != null)
        {
            pallete.Attach( null);
        }
        pallete = palet;
    }
    void Awake()
    {
        // With 2 steps each channel snaps to 0, 0.5 or 1; for example 0.3 gives round(0.6)/2 = 0.5
        // and 0.8 gives round(1.6)/2 = 1.
        color = ClampColor( color, 2);
    }

    public static void updatePalleteList()
    {
        // The list is rebuilt when missing or more than 15 frames old.
        if (pallettes == null || lastpalletteupdate + 15 < Time.frameCount)
        {
            pallettes = GameObject.FindObjectsOfType(typeof(Colorpalette)) as Colorpalette[];
            lastpalletteupdate = Time.frameCount;
        }
    }

    protected virtual void  Start()
    {
        updatePalleteList();
    }
	
    public static Color ClampColor( Color colour, int steps)
    {
        Color output = Color.black;
        for (int channel = 0; channel < 4; channel++)
            output[channel] = Mathf.Round(colour[channel] * steps) / steps;
        return output;
    }
	
    public static bool CompareColors(Color color1, Color color2, int steps = 2, bool compareAlpha = false )
    {
        int i = 0;
        while (i < (compareAlpha?4:3))
        {
            if (Mathf.Round(color1[i] * steps) != Mathf.Round(color2[i] * steps) )
                return false;
            i++;
        }
        return true;
    }

    public static bool CompareHues(Color color1, Color color2, float thresh)
    {
        float h1 = colorTools.hue(color1);
        float h2 = colorTools.hue(color2);
        // Hue wraps around, so hues 0.95 and 0.05 are 0.1 (36 degrees) apart.
        return  hueDistance(h1, h2) * 360 < thresh;
    }

    /// <summary>
    /// For hues 0.2 and 0.7 the gap is 0.5, the largest possible, which is 180 degrees once scaled.
    /// </summary>
    static float hueDistance(float h1, float h2)
    {
        float d = Mathf.Repeat(Mathf.Abs(h1 - h2), 1);
        return Mathf.Min(d, 1 - d);
    }

    public static bool CompareHueSaturation(Color color1, Color color2, float thresh)
    {
        float h1, s1, b1;
        colorTools.RGB2HSL(color1,out h1,out s1,out b1);
        float h2, s2, b2;
        colorTools.RGB2HSL(color2,out h2,  out s2, out b2);
        // Passes only when the hue gap in degrees and the absolute saturation difference are both
        // below the same thresh.
        return hueDistance(h1, h2) * 360 < thresh && Mathf.Abs(s1-s2)<thresh ; 
    }

    public void setColor(Color newColor)
    {
        attach = (newColor.a > 0.1f);//if alpha is low we are moving to hover position 
        if (attach == false) 
        {
            color = Color.black;
            color.a = newColor.a;
            // Hue -1 marks the no-color state; in the other branch a hue of 0.5 gives Hue 180 and
            // a saturation of 0.4 gives Saturation 40.
            Hue = -1;
            
        }
        
        else
        {
            color = newColor;
            Hue = Mathf.FloorToInt(colorTools.hue(newColor) * 360);
            Saturation  = Mathf.FloorToInt( colorTools.saturation(newColor) *100);
        }

    }

    
	// Update is called once per frame
	protected void  Update()
    {
        if(attach && pallete ==null && pallettes!=null )
        {
            
            // Sized for the case where every palette matches; only the first found entries are
            // filled and read.
            int[] pickups = new int[pallettes.Length];
            int found = 0;
            //if pallete is null look for one in poximity
            for(int i=0;i<pallettes.Length;i++)
            { 
                if(pallettes[i].isBanned(this) == false)
                if(CompareHues(pallettes[i].color, color,threshold) && pallettes[i].attached == false 
                    && pallettes[i].transform != transform )
                {
                    pickups[found] = i;
                    found++;

                }
            }
            if(found >1)
            {
                //iterate over pickups select closest 
                float closestDistance = float.MaxValue;
                int selected = pickups[0];
                for(int i=0;i<found;i++)
                {
                    float distance = Vector3.Distance(Link.position, pallettes[pickups[i]].transform.position);
                    if(distance<closestDistance)
                    {
                        selected = pickups[i];
                        closestDistance = distance;
                    }
                }
                // A distanceMax of zero or less means no range limit; otherwise the closest
                // candidate must be strictly nearer, or attach is cleared.
                if(distanceMax <= 0 || distanceMax > closestDistance  )
                    pallettes[selected].Attach(this);
                else
                    attach = false;
            }
            else if(found == 1)
            { //only one found
                if (distanceMax <= 0 || distanceMax > (Link.position-pallettes[pickups[0]].transform.position).magnitude  )
                    pallettes[pickups[0]].Attach(this);
                else
                    attach = false;
            }
            else attach = false;
        }
        else if(attach == false && pallete != null)
        {
            // Detaches and forgets the palette once attach has been cleared, for example by
            // setColor with a low alpha.
            pallete.Attach(null);
            pallete = null;
        }

        //debug linecast between ball and pickup position if exists
        if(attach && pallete!=null && m_link!=null ) Debug.DrawLine(m_link.position, pallete.transform.position, color);
    }
    
}
//this will snap to position and match velocity of the controller




[RequireComponent(typeof(Rigidbody))]
public class ColorRigid : Colorpalette
{
    //quaternion position for smooth lerping 
    Quaternion pickrot;
    /// <summary>
    /// Seconds for blend to go from 0 to 1; at 0.1 and 60 fps blend grows by about 0.17 a frame and
    /// reaches 1 in about 6 frames, and zero or less skips the easing.
    /// </summary>
    public float snapTime = 0.1f;
    public float velocityScale = 1;
	
    public override void pickup()
    {
        // Kinematic, so the physics engine stops moving the body while Update writes its transform
        // directly.
        GetComponent<Rigidbody>().isKinematic = true;
        pickpos = GetComponent<Rigidbody>().position;
        pickrot = GetComponent<Rigidbody>().rotation;
        blend = 0;
        
        Debug.Log("pick");
    }

    public override void drop()
    {
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Rigidbody>().velocity = velocity *velocityScale;
        blend = 0;
    }
    void Start()
    { base.Start();
        if(GetComponent<Rigidbody>()==false)
        {
            gameObject.AddComponent<Rigidbody>();
        }
    }
    // Update is called once per frame
    void Update()
    {

        if (picker != null)
        {
            // Exponential smoothing of the link's per-frame velocity: at 60 fps the factor is
            // about 0.25, a quarter of the way to the newest sample, and it runs whenever picker
            // is set, attached or not.
            velocity = Vector3.Lerp(velocity, (picker.Link.position - lastpos) / Time.deltaTime, Time.deltaTime * 15);
            lastpos = picker.Link.position;
        }

        if (attached)
        {
            if (blend < 1 && snapTime > 0)
            {
                blend += 1.0f/snapTime * Time.deltaTime;
                // Blends from the pose stored at pickup rather than the current pose, so the path
                // runs from pickpos to the moving link.
                transform.position= Vector3.Lerp(pickpos, picker.Link.position, blend);
                transform.rotation = Quaternion.Lerp(pickrot, picker.Link.rotation, blend);
            }
            else
            {
                transform.position = picker.Link.position;
                transform.rotation = picker.Link.rotation;
            }

            Debug.DrawRay(transform.position, velocity, Color.white);
        }
        else
        {
            Debug.DrawRay(transform.position, GetComponent<Rigidbody>().velocity, Color.red);
        }
    }
}
