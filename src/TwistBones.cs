/*
 * Drives helper bones whose name prefix contains "twist" or "orient", using names of the form
 * prefix:target:weight. Start collects and parses them once, or disables the component if none are
 * found. LateUpdate runs after animation and blends each bone from its parent's rotation toward
 * its target's. A twist bone first aligns the target rotation's forward with the parent's forward,
 * so mostly the roll around that axis comes through. An orient bone blends toward the full
 * rotation.
 */
using UnityEngine;

public class TwistBones : MonoBehaviour
{
    //TWIST-BONES
    Transform[] twisters;
    Transform[] targets;
    float[] weights;
    bool[] twistType;

    [SerializeField]
    private char splitChar = ':';


    void Start() 
    {
        Transform[] all = GetComponentsInChildren<Transform>();
        Transform[] gathered = new Transform[all.Length];
        int no = 0;

        //Gathering all the twist bones

        for (int i = 0; i < all.Length; i++)
        {
            // Only the part before splitChar is tested, case-insensitively: "ArmTwist:LeftHand:50"
            // has the prefix "armtwist", which matches.
            string em = all[i].name.Split(splitChar)[0].ToString().ToLower();
            if (em.Contains("twist") || em.Contains("orient")) {
                gathered[no] = all[i];
                no++;
            }
        }

        if (no > 0) {

            twisters = new Transform[no];
            targets = new Transform[no];
            weights = new float[no];
            twistType = new bool[no];

            for (int i = 0; i < no; i++)
            {
                // Names without exactly three parts leave a null twister, which LateUpdate skips.
                if (gathered[i])
                {
                    string[] splitted = gathered[i].name.Split(splitChar);
                    if (splitted.Length == 3)
                    {
                        twisters[i] = gathered[i];

                        //Find Target
                        for (int a = 0; a < all.Length; a++)
                        {
                            // Exact name match against every transform under this object,
                            // including itself; if names repeat, the last match wins.
                            if (splitted[1] == all[a].name.ToString()) targets[i] = all[a];
                        }

                        twistType[i] = splitted[0].ToLower().Contains("twist");
                        // The percentage is parsed with the current culture and throws on
                        // non-numeric text; "50" gives 0.5 and "150" is clamped to 1.
                        weights[i] = Mathf.Clamp01(float.Parse(splitted[2]) / 100.0f);
                    }
                }
            }
        }
        else
        {
            // Disabling keeps LateUpdate from running over arrays that were never created.
            enabled = false;
        }
    }

    /// <summary>
    /// Adds the rotation that carries quat's forward onto axis by the shortest arc, keeping the
    /// twist about that axis.
    /// </summary>
    public static Quaternion AlignForwardRotation(Quaternion quat, Vector3 axis)
    {
        var forward = quat * Vector3.forward;
        var normal = Vector3.Cross(forward, axis);
        var angle = Vector3.Angle(forward, axis);

        var diffQ = Quaternion.AngleAxis(angle, normal);

        return diffQ * quat; 
    }

    void LateUpdate()
    {
        for (int i = 0; i < twisters.Length; i++)
        {
            if ((twisters[i] != null) && (targets[i] != null))
            {
                Transform reference = twisters[i].parent;
                if (twistType[i])
                {
                    Quaternion refR = AlignForwardRotation(targets[i].rotation, reference.forward);
                    twisters[i].rotation = Quaternion.Lerp(reference.rotation, refR, weights[i]);
                }
                else
                {
                    twisters[i].rotation = Quaternion.Lerp(reference.rotation, targets[i].rotation, weights[i]);
                }
            }
        }
    }
}
