/*
 * Runs only in the editor: each Update it pushes the serialized hub Frame into the receiver
 * singleton as if it came from the loopback address. In a built player the object destroys itself
 * in Start.
 */
using System.Net;
using UnityEngine;

namespace Jalvorix.Smartsuit.Networking.Studio
{
    public partial class VirtualSmartSuit : MonoBehaviour
    {
        [Header("Editor only dummy smart suit")]
        public SmartsuitReceiver receiver;
        public Frame hub;
        // Start is called before the first frame update
        void Start()
        {
            if (!Application.isEditor)
            {
                enabled = false;
                Destroy(gameObject);
            }
            hub.ipAddress = IPAddress.Parse("127.0.0.1");
        }




        // Update is called once per frame
        void Update()
        {
            float time = Time.time;
            SuitDataState state = new SuitDataState();
            // Sends through SmartsuitReceiver.I, with port 0 and a new SuitDataState on every
            // frame.
            SmartsuitReceiver.I.HandleData(hub, new System.Net.IPEndPoint(IPAddress.Loopback, 0), state);
        }
    }
}
