/*
 * Singleton RawImage overlay that TutorialTarget drives each frame. Highlight stretches it over
 * the screen and sets its uvRect so one texture tile is drawn around a given point and radius, and
 * Hide moves it far off screen. Start gives the image its own copy of its material and hides the
 * overlay until the first highlight.
 */
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.Tutorial
{
    [RequireComponent(typeof(RawImage))]
    public class TutorialMask : Threadable
    {
        bool threadRunning;
        public static TutorialMask I;
        Texture2D texture;
        private Thread t;
        private RectTransform myTrans;
        Material mat;
        Rect previousSize;
        RawImage img;
        MaterialPropertyBlock mpblock;

        void Awake()
        {
            I = this;
        }

        // Use this for initialization
        void Start()
        {
            myTrans = (RectTransform)transform;
            img = GetComponent<RawImage>();
            mat = Instantiate<Material>(img.material);
            img.material = mat;


            ResizeCanvas();

            previousSize = myTrans.rect;
            Hide();
        }

        private void ResizeCanvas()
        {
        }

        public void Highlight(Vector3 position, float radius)
        {
            myTrans.position = Vector3.zero;
            myTrans.sizeDelta = new Vector2(Screen.width, Screen.height);
            CreateMask(position, radius);
        }

        private void OnDestroy()
        {
            base.OnDestroy();

            if (t != null)
                t.Abort();
        }

        private void CreateMask(Vector3 position, float radius)
        {
            Rect rect = new Rect();
            Vector2 size = myTrans.sizeDelta;

            // Example on a 1920x1080 screen with position (960, 540) and radius 100: center is
            // about (0.448, 0.407) and localPixelSize is (9.6, 5.4). The rect is then about (-4.3,
            // -2.2, 9.6, 5.4), so one tile spans pixels 860 to 1060 across, from position minus
            // radius to position plus radius.
            Vector2 center = new Vector2((position.x - radius) / size.x, (position.y - radius) / size.y);
            float ratio = ((float)size.x / size.y);
            Vector2 localPixelSize = new Vector2(((float)size.y / radius) * ratio, ((float)size.y / radius)) / 2;
            Vector2 wantedCenterInPixels = new Vector2((position.x + radius), (position.y + radius));

            float ratioScreen = Screen.height / (float)radius;

            rect.Set(localPixelSize.x * -center.x, localPixelSize.y * -center.y, localPixelSize.x, localPixelSize.y);
            img.uvRect = rect;
        }

        void LateUpdate()
        {
            if (previousSize.width != myTrans.rect.width || previousSize.height != myTrans.rect.height)
            {
                previousSize = myTrans.rect;
                ResizeCanvas();
            }
        }

        public void Hide()
        {
            // Moves the overlay aside rather than deactivating it, so its LateUpdate keeps
            // running.
            transform.position = new Vector3(-100000, 0, 0);
        }
    }
}
