/*
 * Tracks the timestamp of the latest live suit frame for this actor and clears its T-pose fields
 * while the actor is not alive.
 */
using UnityEngine;
using System.Security.Cryptography.X509Certificates;
using Jalvorix.Smartsuit.Networking;

namespace Jalvorix.Smartsuit.Studio 
{
    public class RecorderActor : MonoBehaviour 
    {
        private SmartsuitStudioActor actor;

        public byte[] lastTPose;
        public float tPoseTimestamp = 0;

        // Use this for initialization
        void Start () 
        {
            actor = GetComponent<SmartsuitStudioActor>();
            // SmartsuitReceiver.I must already exist when Start runs.
            SmartsuitReceiver.I.OnSuitData += OnSuitData;
        }
        
        // Update is called once per frame
        void Update () 
        {

            // Checked every frame, so the fields stay cleared for as long as the actor is dead.
            if(!actor.actorAlive)
            {
                lastTPose = null;
                tPoseTimestamp = 0;
            }
            
        }

        void OnDestroy()
        {
            // The receiver may already be destroyed at teardown; Unity's bool test on it is false
            // then.
            if (SmartsuitReceiver.I)
            {
                SmartsuitReceiver.I.OnSuitData -= OnSuitData;
            }
        }

        void OnSuitData(float timestamp, SuitDataState state, string suitName, byte[] data)
        {
            if (state.isPlayback == false && suitName == actor.HubID)
            {
                tPoseTimestamp = timestamp;            
            }
        }
    }
} 
