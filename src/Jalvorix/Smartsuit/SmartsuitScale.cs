/*
 * Requires a SmartsuitActor and a ScaleAvatar on the same GameObject and declares fields for both;
 * its Start does nothing.
 */
using Jalvorix;
using Jalvorix.Smartsuit;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    [RequireComponent(typeof(SmartsuitActor))]
    [RequireComponent(typeof(ScaleAvatar))]
    public class SmartsuitScale : MonoBehaviour
    {
        SmartsuitActor actor;
        ScaleAvatar scaler;
        void Start()
        {

        }
        
    }
}
