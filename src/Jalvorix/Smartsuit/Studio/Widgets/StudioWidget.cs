/*
 * Base for in-scene widgets that hold a value of type R. Each widget type keeps one hidden
 * template object, the master, which deactivates itself in Start. CreateWidget clones that
 * template, activates it and initializes it as a non-master with a title and starting value.
 * Subclasses call the Trigger methods to raise the drag-start, change and change-done events. Each
 * LateUpdate scales the widget with its distance from the navigation camera and turns its title
 * toward the camera.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio.Widgets
{
	public abstract class StudioWidget<R> : StudioBehavior
	{
        public TextMeshPro title;

        /// <summary>
        /// True for the template object; Init sets clones to false so they stay active.
        /// </summary>
        private bool isMaster = true;

        public delegate void WidgetDelegate();

        /// <summary>
        /// Triggered when widget changes
        /// </summary>
        public event WidgetDelegate OnChange;

        /// <summary>
        /// Triggered when widget ends changin
        /// </summary>
        public event WidgetDelegate OnChangeDone;

        /// <summary>
        /// Triggered when widget starts changing
        /// </summary>
        public event WidgetDelegate OnDragStart;

        /// <summary>
        /// Value of widget
        /// </summary>
        public R Value { get; set; }

        /// <summary>
        /// Should widget change scale with distance from camera?
        /// </summary>
        protected bool canZoom { get; set; }

		public float scaleFactor = 1f;

        /// <summary>
        /// Trigger Start event
        /// </summary>
        protected void TriggerStart()
        {
            if (OnDragStart != null)
                OnDragStart();
        }

        /// <summary>
        /// Trigger Change event
        /// </summary>
        protected void TriggerChange()
        {
            if (OnChange != null)
                OnChange();
        }

        /// <summary>
        /// / Trigger ChangeDone event
        /// </summary>
        protected void TriggerChangeDone()
        {
            if (OnChangeDone != null)
                OnChangeDone();
        }

        /// <summary>
        /// Creates widget
        /// </summary>
        /// <typeparam name="T">Widget type</typeparam>
        /// <param name="title">Widgetztitle</param>
        /// <param name="defaultValue">Default widget value</param>
        public static T CreateWidget<T>(string title, R defaultValue) where T : StudioWidget<R>
        {
            Debug.LogWarning("Trying to create widget of type : "+typeof(T).FullName);
            // This also returns inactive objects, which is needed because the master has
            // deactivated itself.
            var allWidgets = Resources.FindObjectsOfTypeAll<T>();
            Debug.LogWarning("Trying to create widget of type : " + allWidgets.Length);
            foreach (var widget in allWidgets)
            {
                Debug.LogWarning("Widget check: "+ widget.isMaster);
                if (widget.isMaster)
                {
                    Debug.LogWarning("Creating position widget");
                    T newWidget = Instantiate(widget);
                    newWidget.gameObject.SetActive(true);
                    newWidget.transform.position = Vector3.zero;
                    // Init runs before the clone's Start, so the clone reads isMaster as false and
                    // is not hidden again.
                    newWidget.Init(false, title, defaultValue);
                    return newWidget;
                }
            }

            // Returns null when no master of this type is loaded.
            return null;
        }

        protected void Start()
        {
			base.Start();
			if(isMaster)
				gameObject.SetActive(false);

            canZoom = true;
        }

        /// <summary>
        /// Unity's LateUpdate
        /// </summary>
        protected void LateUpdate()
        {
            
            if (canZoom)
            {
                // Scale grows linearly with distance: at 10 units with a scaleFactor of 2, the
                // widget is scaled by 5, keeping its on-screen size roughly constant.
                var distance = Vector3.Distance(JalvorixEditor.CameraNavigation.I.navCamera.transform.position, transform.position) / scaleFactor;
                transform.localScale = new Vector3(distance, distance, distance);
            }

            // Aiming at the camera position mirrored through the title points the title's forward
            // axis straight away from the camera, so the text faces the viewer.
            title.transform.LookAt(2 * title.transform.position - JalvorixEditor.CameraNavigation.I.navCamera.transform.position);
        }

        private void Init(bool pIsMaster, string pTitle, R defaultValue)
        {
            isMaster = pIsMaster;
            title.text = pTitle;
            Value = defaultValue;
        }

        public void DestroyWidget()
        {
            Destroy(gameObject);
        }
	}
}
