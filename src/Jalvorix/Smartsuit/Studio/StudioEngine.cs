using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /**
     * This class is basically a global event bubbler
     */
    public class StudioEngine : MonoBehaviour
    {
        // Statics
        public static StudioEngine I;

        // Delegates
        public delegate void StudioEngineDelegate();

        // Use MonoBehaviour methods
        private void Awake()
        {
            // The last instance to wake wins; there is no guard against a second engine replacing
            // the first.
            I = this;
        }

        /// <summary>
        /// Handlers run every frame, in subscription order; unsubscribe on destroy or the engine
        /// keeps calling dead objects.
        /// </summary>
        public event StudioEngineDelegate UpdateAnyway;
        public event StudioEngineDelegate LateUpdateAnyway;

        // Start is called before the first frame update
        void Start()
        {
        }

        private void Update()
        {
            if (UpdateAnyway != null) UpdateAnyway();
        }

        void LateUpdate()
        {
            if (LateUpdateAnyway != null) LateUpdateAnyway();
        }

        /// <summary>
        /// Lets objects that are not MonoBehaviours, or are inactive, run coroutines; they stop
        /// when this engine is disabled or destroyed.
        /// </summary>
        public void RunCoroutine(IEnumerator func)
        {
            StartCoroutine(func);
        }
    }
}
