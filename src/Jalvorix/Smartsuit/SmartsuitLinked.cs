using UnityEngine;

namespace Jalvorix.Smartsuit
{
    [RequireComponent(typeof(Smartsuit))]
    public partial class SmartsuitLinked<T> : MonoBehaviour where T : Smartsuit
    {
        /// <summary>
        /// 
        /// A linked Smartsuit actor
        /// 
        /// </summary>
        protected T actor;

        protected Frame currentState;

        /// <summary>
        /// Caches the required suit component; the Awake, OnEnable and OnDisable here are not
        /// virtual and are hidden by same-named methods in subclasses.
        /// </summary>
        protected void Awake()
        {
            actor = GetComponent<T>();
        }

        /// <summary>
        /// Subscribes on every enable and unsubscribes on disable, so the handler never runs twice.
        /// </summary>
        protected void OnEnable()
        {
            if (actor != null)
                actor.OnNewFrame += FrameReceived;
            // LinkEnabled runs even when no actor was found.
            LinkEnabled();
        }

        protected void OnDisable()
        {
            if (actor != null)
                actor.OnNewFrame -= FrameReceived;
            LinkDisabled();
        }

        /// <summary>
        /// 
        /// Overridable Frame callback
        /// 
        /// </summary>
        /// <param name="hub">A smartsuit frame</param>
        public virtual void FrameReceived(ref Frame hub)
        {
            // Copies the frame into currentState, which OnGUI reads later.
            currentState = hub;
        }

        /// <summary>
        /// 
        /// Overridable linked object enabled
        /// 
        /// </summary>
        public virtual void LinkEnabled() { }

        /// <summary>
        /// 
        /// Overridable linked object disabled
        /// 
        /// </summary>
        public virtual void LinkDisabled() { }
    }
}
