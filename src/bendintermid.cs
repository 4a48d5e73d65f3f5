/*
 * Spreads the rotation between the first and last transforms of a chain over the transforms in
 * between, after animation has run each frame. Start records each element's rotation relative to
 * chain[0] as its rest offset. LateUpdate measures how far the last element has turned beyond its
 * own rest offset and gives element i the fraction i/(n-1) of that turn on top of its rest offset,
 * then restores the last element's original rotation.
 */
using UnityEngine;

public partial class bendintermid : MonoBehaviour
{
    public Transform Begin;
    public Transform end;
    public Transform[] chain;
    private Quaternion[] quat;
    private Quaternion[] rotationfrombase;
    Vector3 spinalaxis;
    // Use this for initialization
    void Start()
    {
        quat = new Quaternion[chain.Length];
        rotationfrombase = new Quaternion[chain.Length];
        spinalaxis = Vector3.zero;
        for (int i = 0; i < chain.Length; i++)
        {
            quat[i] = chain[i].localRotation;
            // Rest offset of each element from the base; LateUpdate multiplies it back on after
            // the interpolated turn.
            rotationfrombase[i] =   Quaternion.Inverse(chain[0].rotation) * chain[i].rotation;
            spinalaxis += chain[i].position - chain[0].position;
        }



        spinalaxis = chain[0].InverseTransformVector(spinalaxis.normalized);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (chain == null || chain.Length == 0)
        {
            return;
        }
        int start = 0;
        int final = chain.Length - 1;
        //chain[start] will act as a base, lerping towards electronics.
        Quaternion[] quatstore = new Quaternion[quat.Length];
        for (int i = 0; i < chain.Length; i++)
        {
            quatstore[i] = chain[i].rotation;
        }

        // Turn of the last element beyond its rest offset, in the base's frame; identity when the
        // chain is at rest.
        Quaternion difference =
                        Quaternion.Inverse(chain[start].rotation) *
                        chain[final].rotation
                        * Quaternion.Inverse(rotationfrombase[final]);



        //start at 1, so it does not alter the base.
        for (int i = 1; i < chain.Length; i++)
        {
            // Fraction along the chain: with 5 elements, i = 2 gives 1/4 * 2 = 0.5, and the last
            // element gets 1.
            float p = 1 / (chain.Length - 1f) * i;
            chain[i].rotation = chain[0].rotation * Quaternion.Lerp(Quaternion.identity, difference, p) * rotationfrombase[i];

        }
        //overwrite last.
        chain[chain.Length - 1].rotation = quatstore[chain.Length - 1];
    }
}
