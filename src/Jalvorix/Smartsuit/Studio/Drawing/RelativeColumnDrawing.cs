/*
 * Renders columns, one per pixel of texture width, into a RenderTexture shown by a RawImage,
 * sampling an IRelativeBrush at a relative position between 0 and 1. RefreshPainting fills colours
 * and heights on a ThreadQueue worker, and the task callback hands them to DrawingColumnsCompute
 * to paint. Repaints follow resizes, index or brush changes and zoom memory settings, and Update
 * repaints when the brush's RefreshID no longer matches the one last requested.
 * RelativeBrushAbstract supplies that RefreshID counter, and RelativeBrushNull is the default
 * brush that draws nothing.
 */
using System;
using Jalvorix.Studio;
using Jalvorix.Smartsuit.Studio.Threads;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.Drawing
{
    public abstract class RelativeBrushAbstract : IRelativeBrush
    {
        /// <summary>
        /// Bumped by DirtyBrush; drawings compare it with the ID they last painted to know a redraw
        /// is due. As an unchecked uint, it wraps to 0 after overflow.
        /// </summary>
        private uint refreshID;

        public abstract Color32 GetColumnColor(uint index, float relativeColumn);

        public abstract float GetColumnHeight(uint index, float relativeColumn);
        public abstract bool UseFilling();

        public uint RefreshID()
        {
            return refreshID;
        }

        protected void DirtyBrush()
        {
            refreshID += 1;
        }
    }

    public class RelativeBrushNull : RelativeBrushAbstract
    {
        /// <summary>
        /// Fully transparent, zero-height columns with no filling, so the default brush leaves only
        /// the background.
        /// </summary>
        public override Color32 GetColumnColor(uint index, float relativeColumn)
        {
            return new Color32(0, 0, 0, 0);
        }

        public override float GetColumnHeight(uint index, float relativeColumn)
        {
            return 0;
        }
        public override bool UseFilling()
        {
            return false;
        }
    }

    [RequireComponent(typeof(RawImage))]
    public class RelativeColumnDrawing : StudioUIBehavior, IThreadOwner
    {
        public DrawingColumnsCompute computePaint;
        [Tooltip("If this is true then the drawing will use the zoom factor of the timeline to display the appropriate part")]
        public bool isZoomable;
        public Color32 backgroundColor;
        IRelativeBrush _brush = new RelativeBrushNull();

        RenderTexture texture;
        RawImage rawImage;

        /// <summary>
        /// RefreshID of the brush at the last queued paint; reset to 0 when the brush is swapped.
        /// </summary>
        uint brushIDDraw;

        private uint _index = 0;
        bool shouldRefresh = true;

        public IRelativeBrush Brush
        {
            get { return _brush; }
            set
            {
                _brush = value;
                // The direct RefreshPainting call paints the new brush at once instead of waiting
                // for Update to notice an ID change.
                brushIDDraw = 0;
                RefreshPainting();
            }
        }

        public uint Index
        {
            get { return _index; }
            set
            {
                // Only a real change of index triggers a repaint.
                bool changed = _index != value;
                _index = value;
                if (changed)
                    RefreshPainting();
            }
        }

        private ThreadQueue pool;
        void Start()
        {
            base.Start();
            pool = ThreadQueue.Create(this);
            rawImage = GetComponent<RawImage>();
            // rawImage must be fetched before this call because OnResizeMyTransform assigns the
            // new texture to it, and the texture must exist before RefreshPainting, which returns
            // early without one.
            OnResizeMyTransform(currentSize, currentSize);
            RefreshPainting();
        }


        void OnDestroy()
        {
            base.OnDestroy();
            if (pool)
                pool.Dispose();
            if (texture != null)
            {
                texture.Release();
                Destroy(texture);
            }
            isAlive = false;
        }

        bool isAlive = true;
        void ZoomStateChange(bool changing)
        {
            // While zoom is changing, repaints are suppressed; switching back repaints once.
            shouldRefresh = !changing;
            if (shouldRefresh)
                RefreshPainting();
        }

        protected override void OnResizeMyTransform(Rect prevSize, Rect currSize)
        {
            if (texture != null)
            {
                texture.Release();
                Destroy(texture);
            }
            // The old texture is released and destroyed before a new one matching the rect is
            // made; Abs guards against negative rect sizes, and enableRandomWrite lets the compute
            // paint write into it.
            texture = new RenderTexture((int) Mathf.Abs(currentSize.width), (int) Mathf.Abs(currentSize.height), 1);
            texture.filterMode = FilterMode.Point;
            texture.enableRandomWrite = true;
            texture.Create();
            rawImage.texture = texture;
        }

        protected override void OnLateResizeMyTransform(Rect prevSize, Rect currSize)
        {
            RefreshPainting();
        }


        void Update()
        {
            if (NeedsRedraw())
            {
                RefreshPainting();
            }
        }

        bool NeedsRedraw()
        {
            if (Brush == null)
                return false;
            // No redraw is needed when the brush ID is unchanged since the last queued paint.
            if (brushIDDraw == Brush.RefreshID())
                return false;

            return true;
        }

        bool duringBrushUpdate;

        public void RefreshPainting()
        {
            if (!ReadyToPaint())
                return;
            if (!shouldRefresh)
                return;

            // Without zoom the columns span the whole 0 to 1 range.
            float zoomedStart = 0;
            float zoomedEnd = 1;
            if (isZoomable)
            {
                zoomedStart = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0);
                zoomedEnd = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1);
            }
            
            // Without computePaint nothing is queued and brushIDDraw stays stale, so Update calls
            // RefreshPainting again every frame.
            if (computePaint)
            {
                // Width is copied into textureWidth and the arrays are allocated here, so the
                // worker only reads the copy and fills the arrays.
                Color[] colors = new Color[texture.width];
                float[] heights = new float[texture.width];
                ThreadedTask task = new ThreadedTask();
                int textureWidth = texture.width;
                /*
                 * The procedure is as follows:
                 * 1. Acquire data on a separate thread about the brush to perform the drawing with. This is done so
                 * that no lock is placed on the main thread during computation
                 * 2. This runs on the main thread, the callback gets called when the computation is done.
                 */
                task.action = new ThreadedAction((() =>
                {
                    duringBrushUpdate = true;
                    for (int i = 0; i < textureWidth; i++)
                    {
                        var relativePoint = (((float) i) / textureWidth);
                        // Example: width 200 and zoom 0.25 to 0.75; column 50 gives relative 0.25,
                        // zoomed 0.25 + 0.25 * 0.5 = 0.375.
                        var zoomedRelative = zoomedStart + relativePoint * (zoomedEnd - zoomedStart);
                        colors[i] = Brush.GetColumnColor(Index, zoomedRelative);
                        heights[i] = Brush.GetColumnHeight(Index, zoomedRelative);
                    }
                }));
                task.callback = () =>
                {
                    computePaint.PaintColumnTexture(texture, colors, heights, backgroundColor, true);
                    duringBrushUpdate = false;
                };
                pool.ClearUnserved();
                pool.AssignTask(task);
                // Recorded when the task is queued, not when it finishes, so Update does not queue
                // another task every frame while this one runs.
                brushIDDraw = Brush.RefreshID();
                
            }
        }

        protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, System.Object value)
        {

            switch (setting)
            {
                // Zoom setting changes repaint even when isZoomable is false; the range then stays
                // 0 to 1.
                case MemoryBehavior.StudioMemorySetting.ZOOM_START:
                case MemoryBehavior.StudioMemorySetting.ZOOM_END:
                    RefreshPainting();
                    return;

            }
        }

        bool ReadyToPaint()
        {
            if (Brush == null)
                return false;
            if (texture == null)
                return false;

            return true;
        }

        /// <summary>
        /// Part of IThreadOwner: returns false once OnDestroy has run.
        /// </summary>
        public bool Alive()
        {
            return isAlive;
        }
    }
}
