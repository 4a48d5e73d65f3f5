using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Sets the mouse cursor. Components ask for their cursor on every frame they need it; once a
    /// whole frame passes without a request, the default cursor comes back.
    /// </summary>
    public class MouseManager : MonoBehaviour
    {
        public static MouseManager I;

        public Texture2D pointer;
        public Vector2 pointerHotspot;
        public Texture2D horizontalGrab;
        public Vector2 horizontalGrabHotspot;

        [System.NonSerialized] public Texture2D current;   // the cursor set, null for the default
        private int requestFrame = -1;

        void Awake()
        {
            I = this;
        }

        public void SetPointer() { Set(pointer, pointerHotspot); }

        public void SetHorizontalGrab() { Set(horizontalGrab, horizontalGrabHotspot); }

        private void Set(Texture2D cursor, Vector2 hotspot)
        {
            requestFrame = Time.frameCount;
            if (current == cursor)
                return;
            current = cursor;
            Cursor.SetCursor(cursor, hotspot, CursorMode.Auto);
        }

        /// <summary>
        /// Requests come from other Updates and LateUpdates, so the previous frame's are the ones
        /// known to be complete here.
        /// </summary>
        void Update()
        {
            if (current != null && requestFrame < Time.frameCount - 1)
            {
                current = null;
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
        }
    }
}
