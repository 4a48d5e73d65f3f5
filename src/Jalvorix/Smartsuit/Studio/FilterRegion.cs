/*
 * Lets the user edit a curve inside a UI rect by placing and dragging key objects, and draws the
 * curve into a RenderTexture shown by a RawImage. Pointer presses create keys, drags go to the key
 * just created or are reported as panel drags, and OnChange and OnChangeDone report edits.
 * RefreshBezier rebuilds Curve from the key list, then samples it per texture column on a worker
 * queue and paints the columns in a callback. The sampled range of curve time follows the zoom
 * window kept in memory settings, and LateUpdate resizes the texture when the rect changes.
 */
using Jalvorix.Smartsuit.Studio.Threads;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{

    public class FilterRegion : StudioBehavior,
        IPointerClickHandler,
        IPointerDownHandler,
        IBeginDragHandler,
        IDragHandler,
        IEndDragHandler,
        IPointerUpHandler,
        IThreadOwner
    {
        public delegate void OnFilterRegionPointerEvent(PointerEventData eventData);
        /// <summary>
        /// Receives the rect before and after a size change.
        /// </summary>
        public delegate void OnFilterRegionEvent(Rect prevSize, Rect currSize);
        public delegate void OnFilterRegionSimpleEvent();

        /// <summary>
        /// The panel drag events fire only when no key is being dragged.
        /// </summary>
        public event OnFilterRegionPointerEvent OnClick;
        public event OnFilterRegionPointerEvent OnPanelDragBegin;
        public event OnFilterRegionPointerEvent OnPanelDrag;
        public event OnFilterRegionPointerEvent OnPanelDragEnd;

        public event OnFilterRegionEvent OnResize;
        /// <summary>
        /// OnChange fires on each edit step, and OnChangeDone fires once per gesture, gated by
        /// changeDone.
        /// </summary>
        public event OnFilterRegionSimpleEvent OnChange;
        public event OnFilterRegionSimpleEvent OnChangeDone;


#pragma warning disable 0649
        public DrawingColumnsCompute computePaint;
        public StudioKeyFrame keyFramePrefab;
        public RawImage img;
        RenderTexture texture;

        public List<StudioKeyFrame> points { get; private set;}
        public StudioKeyFrame draggedFrame { get; private set; }
        /// <summary>
        /// The last rect the texture was sized for; LateUpdate compares it with the live rect to
        /// detect resizes.
        /// </summary>
        public Rect currentSize;
        RectTransform myTrans;

        bool started = false;
        /// <summary>
        /// zoomedStart and zoomedEnd are the visible window of normalized curve time; the texture
        /// width spans this window, so 0.25..0.75 shows the middle half of the curve.
        /// </summary>
        float zoomedStart;
        /// <summary>
        /// Horizontal world-space distance below which FindDuplicate treats two keys as duplicates.
        /// </summary>
        public FloatReference keysMinDistance;

        /// <summary>
        /// False while an edit gesture is pending. It is set back to true when OnChangeDone is
        /// raised, so that event fires only once per gesture.
        /// </summary>
        bool changeDone = true;

        /// <summary>
        /// When set, keys placed by a press snap to value 0 or 1, and the painter receives the
        /// flag.
        /// </summary>
        public bool useWholeKeys { get; private set; }

        Color32[] backgroundColors;
        public StudioCurve Curve;
        public Color lineColor = Color.white, backgroundColor = Colors.Transparent;

        Vector2 textureResolution = Vector2.one;

        float totalTime = 1;

        float zoomedEnd = 1;
#pragma warning restore 0649


        /// <summary>
        /// Worker queue that samples the curve for painting; it is created in Start and disposed in
        /// OnDestroy.
        /// </summary>
        ThreadQueue pool;


        /// <summary>
        /// Reported through Alive(), the IThreadOwner member, and cleared in OnDestroy.
        /// </summary>
        bool isAlive = true;
        /// <summary>
        /// While false, RefreshBezier still rebuilds Curve but skips sampling and painting.
        /// </summary>
        bool refreshKeys = true;


        public void DontRefreshKeys()
        {
            this.refreshKeys = false;
        }
        /// <summary>
        /// Turns painting back on and repaints at once, so the texture catches up with edits made
        /// while painting was off.
        /// </summary>
        public void ReRefreshKeys()
        {
            this.refreshKeys = true;
            RefreshBezier();
        }
        void Start()
        {
            base.Start();


            pool = ThreadQueue.Create(this);

            this.zoomedStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            this.zoomedEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

            // SetKeys may already have filled points before Start ran, so the default keys below
            // are added only when the list is still empty.
            if (points == null)
            {
                points = new List<StudioKeyFrame>();
            }

            
            // A 10x10 placeholder; FilterRegion_OnResize below releases it and creates a texture
            // that matches the rect.
            texture = new RenderTexture(10, 10, 1);
            texture.filterMode = FilterMode.Point;
            texture.enableRandomWrite = true;
            texture.Create();
            myTrans = (RectTransform)transform;


            currentSize = myTrans.rect;

            // An empty region gets a flat curve at value 1 running from time 0 to time 1.
            if (points.Count == 0)
            {
                CreateKeyFrame(0, 1);
                CreateKeyFrame(1, 1);
            }

            Curve = new StudioCurve(useWholeKeys, this.lineColor);


            // Passing an empty previous rect sizes the texture to the current rect before the
            // first paint.
            FilterRegion_OnResize(new Rect(), currentSize);
            RefreshBezier();
            // From here on, SetKeys repaints without needing forceRefresh.
            started = true;

           
        }
        /// <summary>
        /// Pauses painting while the zoom is changing and repaints once it settles.
        /// </summary>
        void OnZoomChangeState(bool changing)
        {
            if (changing)
            {
                DontRefreshKeys();
            }
            else
            {
                ReRefreshKeys();
            }
        }
        /// <summary>
        /// Only the zoom start and end settings are handled; the boxed value is unboxed as a float,
        /// so it must hold a float.
        /// </summary>
        protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value)
        {

            bool needRefresh = false;
            switch (setting)
            {
                case MemoryBehavior.StudioMemorySetting.ZOOM_START:
                    zoomedStart = (float)value;
                    needRefresh = true;
                    break;
                case MemoryBehavior.StudioMemorySetting.ZOOM_END:
                    zoomedEnd = (float)value;
                    needRefresh = true;
                    break;
                default:
                    break;
            }

            if (needRefresh)
            {
                RefreshBezier();
            }
        }

        /// <summary>
        /// Destroys the existing key objects and creates one per key of the given curve. The new
        /// Curve starts empty and RefreshBezier fills it from points. Repainting happens only once
        /// Start has run or when forceRefresh is set.
        /// </summary>
        public void SetKeys(StudioCurve curve, Color color, bool forceRefresh = false, float minDistance = 0.01f)
        {
            Curve = new StudioCurve(curve.wholeKeys, color);
            if (points == null)
            {
                points = new List<StudioKeyFrame>();
            }

            foreach (StudioKeyFrame f in points)
            {
                GameObject.Destroy(f.gameObject);
            }
            points.Clear();

            foreach(BezierFrame frame in curve.keys)
            {
                CreateKeyFrame(frame.time, frame.value);
            }

            this.useWholeKeys = curve.wholeKeys;
            this.lineColor = color;
            if (started || forceRefresh)
            {
                RefreshBezier();
            }
        }
        void FilterRegion_OnResize(Rect prevSize, Rect currSize)
        {
            currentSize = currSize;
            // Abs guards against a negative rect size. The previous texture is released before
            // it is replaced.
            if (texture != null)
            {
                texture.Release();
            }
            // Sizes are truncated to int, so a 200.7 x 50.2 rect gives a 200 x 50 texture.
            texture = new RenderTexture((int)(Mathf.Abs(currentSize.width)), (int)(Mathf.Abs(currentSize.height)), 1);
            texture.filterMode = FilterMode.Point;
            texture.enableRandomWrite = true;
            texture.Create();

            // One entry per texel, for example 200 x 50 = 10000, each set to backgroundColor.
            backgroundColors = new Color32[texture.width * texture.height];

            for (int i = 0; i < backgroundColors.Length; i++)
            {
                backgroundColors[i] = backgroundColor;
            }
            // The RawImage is pointed at the new texture because the old one was released.
            img.texture = texture;
        }

        /// <summary>
        /// Instantiates the prefab as a child of this region and subscribes to its drag events, so
        /// dragging the key repaints and raises the change events. The key is appended to the end
        /// of points.
        /// </summary>
        public StudioKeyFrame CreateKeyFrame(float time, float value)
        {
            StudioKeyFrame newFrame = GameObject.Instantiate(keyFramePrefab);
            newFrame.Init(this, time, value);
            newFrame.gameObject.SetActive(true);

            newFrame.transform.SetParent(transform);
            newFrame.OnKeyDrag += NewFrame_OnKeyDrag;
            newFrame.OnKeyDragDone += NewFrame_OnKeyDragDone;

            points.Add(newFrame);

            return newFrame;
        }

        private void NewFrame_OnKeyDragDone(PointerEventData eventData)
        {
            // The event fires only when a change is pending, so a key's drag end and OnPointerUp
            // don't both raise it for the same gesture.
            if (!changeDone)
            {
                changeDone = true;
                if (OnChangeDone != null)
                {
                    OnChangeDone();
                }
            }
        }

        private void NewFrame_OnKeyDrag(PointerEventData eventData)
        {
            RefreshBezier();
            changeDone = false;
            if (OnChange != null)
            {
                OnChange();
            }
        }

        /// <summary>
        /// Finds the other key with the closest world x position and returns it only if the gap is
        /// under keysMinDistance; otherwise it returns null. For example, gaps of 0.3 and 0.005
        /// with a minimum of 0.01 return the 0.005 key.
        /// </summary>
        public StudioKeyFrame FindDuplicate(StudioKeyFrame frame)
        {
            if (frame == null)
            {
                return null;
            }
            StudioKeyFrame ret = null;
            float minDistance = 10000f;
            foreach(StudioKeyFrame f in points)
            {
                if (f != frame && Mathf.Abs(frame.transform.position.x - f.transform.position.x) < minDistance)
                {
                    ret = f;
                    minDistance = Mathf.Abs(frame.transform.position.x - f.transform.position.x);
                }
            }
            if (minDistance < keysMinDistance.Value)
            {
                return ret;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Merges a near-duplicate into notToDelete: the kept key takes the other key's time, then
        /// the other key is removed from points and its object destroyed. DeleteFrame raises
        /// OnChangeDone, and this method raises OnChange and OnChangeDone again.
        /// </summary>
        public void RemoveDuplicates(StudioKeyFrame notToDelete)
        {
            StudioKeyFrame f = FindDuplicate(notToDelete);
            if (f)
            {
                notToDelete.SetTime(f.RelativeFrame.time);
                if (DeleteFrame(f))
                {
                    Destroy(f.gameObject);
                    if (OnChange != null)
                    {
                        OnChange();
                    }
                    if (OnChangeDone != null)
                    {
                        OnChangeDone();
                    }
                }
            }
        }

        public void RefreshBezier()
        {
            
            int textureWidth = texture.width;
            int textureHeight = texture.height;
            int preCheck = Curve.keys.Count;
            // The key list is locked so the worker sampling it can't read it halfway through the
            // rebuild.
            lock (Curve.keys)
            {
            Curve.Clear();
            int counter = -1;
            StudioKeyFrame dragging = null;

            // While this region's selected key overlaps another key, that other key is left out,
            // so the curve shows the overlap as if it were already merged.
            if (StudioKeyFrame.selected && StudioKeyFrame.selected.container == this)
            {
                dragging = FindDuplicate(StudioKeyFrame.selected);
            }
            foreach (StudioKeyFrame frame in points)
            {
                counter += 1;
                if (frame != dragging)
                {
                    Curve.Add(frame.RelativeFrame);
                }
            }
            // Pads the ends so the curve covers 0..1. If the first entry is at time 0.2 with value
            // 0.5, a key (0, 0.5) is added; likewise the last entry's value is copied to time 1.
            if (Curve.keys[0].time > 0)
            {
                Curve.Add(new Keyframe(0, Curve.keys[0].value));
            }
            if (Curve.keys[Curve.length - 1].time < 1)
            {
                Curve.Add(new Keyframe(1, Curve.keys[Curve.length - 1].value));
            }
            }
            List<BezierFrame> keys = Curve.keys;

            // Curve stays current even while painting is paused.
            if (!refreshKeys)
            {
                return;
            }
            if (computePaint)
            {
                // Per-column buffers that the worker writes and the callback reads.
                Color[] colors = new Color[texture.width];
                float[] heights = new float[texture.width];

                ThreadedTask task = new ThreadedTask();
                task.action = () => {

                    float start = zoomedStart * textureWidth;
                    float end = zoomedEnd * textureWidth;
                    float dif = 1 / (zoomedEnd - zoomedStart);

                    // The Curve field is read when the task runs, not when it is queued.
                    var paintCurve = Curve;
                    lock (paintCurve.keys)
                    {
                    for (int x = 0; x < textureWidth; x++)
                    {
                        // Maps column x into the zoom window. With a width of 200 and a zoom of
                        // 0.25..0.75, column 100 samples t = 0.25 + 0.5 * 0.5 = 0.5.
                        float tempX = x * 1f / textureWidth;
                        float t = zoomedStart + tempX * (zoomedEnd - zoomedStart);
                        colors[x] = paintCurve.color;
                        heights[x] = paintCurve.Evaluate(t);
                    }
                    }
                };

                task.callback = () => {

                    // Paints the sampled heights and colors as columns into the texture over
                    // backgroundColor.
                    computePaint.PaintColumnTexture(
                    texture,
                    colors,
                    heights,
                    backgroundColor,
                    useWholeKeys
                    );
                };

                // Pending tasks are cleared before the new one is queued, so rapid edits don't
                // pile up repaints.
                pool.ClearUnserved();
                pool.AssignTask(task);
            }
        }

        void LateUpdate()
        {
            // A width change counts only while both live dimensions are non-zero; a height change
            // counts on its own. The resize is handled only when OnResize has subscribers.
            if ((myTrans.rect.width != 0 &&
                myTrans.rect.height != 0 &&
                currentSize.width != myTrans.rect.width) || currentSize.height != myTrans.rect.height)
            {
                
                    if (OnResize != null)
                {
                    Rect temp = currentSize;
                        FilterRegion_OnResize(temp, myTrans.rect);
                        OnResize(temp, myTrans.rect);
                        RefreshBezier();
                    }
            }

        }
        

        /// <summary>
        /// When started as a coroutine, runs act after the current frame has finished rendering.
        /// </summary>
        IEnumerator NextFrame(Action act)
        {
            yield return new WaitForEndOfFrame();
            act();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (OnClick != null)
            {
                OnClick(eventData);
            }

        }



        /// <summary>
        /// Converts the mouse position into texel coordinates: the local offset from the rect's
        /// corner is scaled by texture size over rect size, then capped at width-1 and height-1.
        /// For example, a 400-wide rect, a 200-wide texture and a pointer 100 units from the left
        /// edge give x = 50. The null camera suits a Screen Space Overlay canvas.
        /// </summary>
        public Vector2 GetMousePixel()
        {

            Rect w = ((RectTransform)this.transform).rect;
            Vector2 localMousePosition;
            
            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)this.transform, Input.mousePosition, null, out localMousePosition);
            int xCoordinate = Mathf.Clamp(0, (int)(((localMousePosition.x - w.x) * texture.width) / w.width), texture.width);
            int yCoordinate = Mathf.Clamp(0, (int)(((localMousePosition.y - w.y) * texture.height) / w.height), texture.height);
            xCoordinate = Mathf.Min(xCoordinate, texture.width - 1);
            yCoordinate = Mathf.Min(yCoordinate, texture.height - 1);
            return new Vector2(xCoordinate, yCoordinate);
        }
        /// <summary>
        /// Keeps at least one key by refusing to remove the last one. On success it repaints and
        /// raises OnChangeDone; the key's GameObject is left for the caller to destroy.
        /// </summary>
        public bool DeleteFrame(StudioKeyFrame f)
        {
            if (points.Count > 1)
            {
                points.Remove(f);
                RefreshBezier();
                
                if (OnChangeDone != null)
                {
                    OnChangeDone();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drag steps move the key created on press and mark a pending change; without such a key
        /// they are reported as a panel drag.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (draggedFrame)
            {
                draggedFrame.OnDrag(eventData);
                changeDone = false;
                if (OnChange != null)
                {
                    OnChange();
                }
            }
            else
            {
                if (OnPanelDrag != null)
                {
                    OnPanelDrag(eventData);
                }
            }
        }

        void OnDestroy()
        {


            base.OnDestroy();
            // The alive flag is cleared before the queue is disposed.
            isAlive = false;
            if (pool != null)
            {
                pool.Dispose();
            }
        }
        public bool Alive()
        {
            return isAlive;
        }

        /// <summary>
        /// Each press adds a key at the pointer. The texel x is mapped into the zoom window to get
        /// the time, and the texel y over the height gives the value. For example, a width of 200,
        /// a zoom of 0..0.5 and pixel x 100 give xT 0.5 and time 0.25.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            Vector2 mousePixel = GetMousePixel();
            float xT = (mousePixel.x) / currentSize.width;
            float x = zoomedStart + xT * (zoomedEnd - zoomedStart);
            float y = Curve.Evaluate(x) * currentSize.height;
            float yT = (mousePixel.y) / currentSize.height;

            if (useWholeKeys)
            {
                if (yT < 0.5f)
                {
                    yT = 0;
                }
                else
                {
                    yT = 1;
                }
            }
            draggedFrame = CreateKeyFrame(x, yT);
            RefreshBezier();

            // The new key becomes the selection, so RefreshBezier hides any key it overlaps while
            // it is dragged.
            StudioKeyFrame.selected = draggedFrame;
            changeDone = false;
            if (OnChange != null)
            {
                OnChange();
            }

        }
        GameObject IThreadOwner.gameObject { get { return this.gameObject; } }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (draggedFrame)
            {
                draggedFrame.OnBeginDrag(eventData);
            }
            else
            {
                if (OnPanelDragBegin != null) OnPanelDragBegin(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (draggedFrame)
            {
                draggedFrame.OnEndDrag(eventData);
                // Clearing draggedFrame ends the key gesture, so later drag callbacks no longer
                // reach this key.
                draggedFrame = null;
            }
            else
            {
                if (OnPanelDragEnd != null) OnPanelDragEnd(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Completes the gesture started in OnPointerDown by raising OnChangeDone once if a
            // change is pending.
            if (!changeDone)
            {
                changeDone = true;
                if (OnChangeDone != null)
                {
                    OnChangeDone();
                }
            }
        }


    }
}
