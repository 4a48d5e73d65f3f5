/*
 * Lets the user drag on the timeline to create a selection region in the loaded recording's meta
 * file, and keeps one RegionPanel per region under container. OnBeginDrag adds a zero-length
 * region at the pointer time, when there is room and the spot is free. OnDrag stretches the newest
 * region within the limits from GetRegionLimits. OnEndDrag commits it as an undoable command and
 * saves the meta file next to the recording. Panels are rebuilt through Reset when a file loads
 * and after undo or redo, and are removed on unload.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{
    public class RegionContainer : MemoryBehavior,
        IBeginDragHandler, IDragHandler, IEndDragHandler

    {
        /// <summary>
        /// Template that Reset instantiates once for each region.
        /// </summary>
        public RegionPanel regionPrefab;
        List<GameObject> regionPanels = new List<GameObject>();

        RectTransform rectTrans;
        public RectTransform container;

        public Transform timeline;
        public Transform front;
        public Transform back;
        /// <summary>
        /// Set by OnBeginDrag; OnDrag and OnEndDrag act only when it is true, because they edit the
        /// last list entry, which only a successful begin adds.
        /// </summary>
        public bool successBegin;
        bool creatingRegion;
        public bool CreatingRegion => creatingRegion;
        /// <summary>
        /// Which edge the drag moves. It flips when the pointer crosses the opposite edge and keeps
        /// its value from the previous drag.
        /// </summary>
        bool editingEndFrame = true;
        public int maxRegionsAllowed = 3;

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (RawPlayback.currentMetaFile == null)
            {
                successBegin = false;
                return;
            }
            // At the limit no region is added; with 3 allowed and 3 present, the drag is refused.
            if (RawPlayback.currentMetaFile.regions.Count >= maxRegionsAllowed)
            {
                successBegin = false;
                return;
            }

            float time = GetTime(eventData);
            Jalvorix.Studio.RecRegion r0 = RawPlayback.currentMetaFile.GetRegionByTime(time);
            // A drag that starts inside an existing region creates nothing, so a new region never
            // begins inside another.
            if (r0 != null)
            {
                successBegin = false;
                return;
            }
            successBegin = true;

            var l = RawPlayback.currentMetaFile.regions;
            Jalvorix.Studio.RecRegion reg = new Jalvorix.Studio.RecRegion();
            // The region starts with zero length at the press point, and the drag widens it.
            reg.StartTime = time;
            reg.EndTime = time;
            reg.name = RawPlayback.currentMetaFile.MakeUniqueRegionName("region");
            l.Add(reg);
            // Rebuilds the panels so the new region shows at once.
            Reset();

            Debug.Log(eventData.position + ", " + GetLocalPoint(eventData.position) + rectTrans.rect.width);
        }

        /// <summary>
        /// Turns local x over the width into a fraction of the visible window, then into absolute
        /// seconds. With window 0.25–0.75, x = 300 of 600 px and an 80 s take, this gives 80 ×
        /// (0.25 + 0.5 × 0.5) = 40 s. Local x is measured from the rect's pivot.
        /// </summary>
        public float GetTime(PointerEventData eventData)
        {
            float zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            float zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

            return RawPlayback.currentRecording.Duration * (zoomStart + (zoomEnd - zoomStart) * GetLocalPoint(eventData.position).x * 1f / rectTrans.rect.width);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (RawPlayback.currentMetaFile == null)
            {
                return;
            }
            // Uses > rather than >=, because the region added at begin can itself bring the count
            // up to the limit.
            if (RawPlayback.currentMetaFile.regions.Count > maxRegionsAllowed)
            {
                return;
            }
            if (!successBegin)
            {
                return;
            }
            creatingRegion = true;

            // The region being drawn is the last one, which OnBeginDrag appended.
            Jalvorix.Studio.RecRegion reg = RawPlayback.currentMetaFile.regions[RawPlayback.currentMetaFile.regions.Count - 1];
            float time = GetTime(eventData);
            // The time is clamped between element 0 (lower) and element 1 (upper) of the bounds
            // GetRegionLimits returns for this region.
            float[] limits = RawPlayback.currentMetaFile.GetRegionLimits(reg, RawPlayback.currentRecording, RecordingSlider.I.LimitBuffer);
            if (time < limits[0])
            {
                time = limits[0];
            }
            if (time > limits[1])
            {
                time = limits[1];
            }


            // Crossing an edge switches which edge moves. A 10–10 region dragged to 8 becomes
            // 8–10; a drag back to 9 then moves the start to 9, and a drag to 12 switches to the
            // end and gives 9–12.
            if (time < reg.StartTime)
            {
                editingEndFrame = false;
            }
            else if (time > reg.EndTime)
            {
                editingEndFrame = true;
            }

            if (editingEndFrame)
            {
                reg.EndTime = time;
            }
            else
            {
                reg.StartTime = time;
            }

            Debug.Log(eventData.position + ", " + GetLocalPoint(eventData.position) + rectTrans.rect.width);
        }

        public void OnEndDrag(PointerEventData eventData)
        {

            if (RawPlayback.currentMetaFile == null)
            {
                return;
            }
            if (RawPlayback.currentMetaFile.regions.Count > maxRegionsAllowed)
            {
                return;
            }
            if (!successBegin)
            {
                return;
            }
            creatingRegion = false;

            Jalvorix.Studio.RecRegion reg = RawPlayback.currentMetaFile.regions[RawPlayback.currentMetaFile.regions.Count - 1];
            float time = GetTime(eventData);
            float[] limits = RawPlayback.currentMetaFile.GetRegionLimits(reg, RawPlayback.currentRecording, RecordingSlider.I.LimitBuffer);
            if (time < limits[0])
            {
                time = limits[0];
            }
            if (time > limits[1])
            {
                time = limits[1];
            }
            if (time < reg.StartTime)
            {
                editingEndFrame = false;
            }
            else if (time > reg.EndTime)
            {
                editingEndFrame = true;
            }
            if (editingEndFrame)
            {
                reg.EndTime = time;
            }
            else
            {
                reg.StartTime = time;
            }

            // Runs the creation through CommandManager; the callback rebuilds the panels after
            // undo or redo.
            CommandManager.Execute(new CommandRegionCreate(RawPlayback.currentRecording, RawPlayback.currentMetaFile, reg)
                    .OnUndoOrRedo(() => Reset())
                );

            // The meta file is saved at the recording's path with ".meta" appended.
            StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.fullpath + ".meta", RawPlayback.currentMetaFile);
            Debug.Log(eventData.position + ", " + GetLocalPoint(eventData.position) + rectTrans.rect.width);
        }

        /// <summary>
        /// Converts the current mouse position, not pos, into this rect's local space; pos is
        /// returned unchanged only when the conversion fails.
        /// </summary>
        public Vector3 GetLocalPoint(Vector3 pos)
        {
            Vector2 strictPos;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTrans, Input.mousePosition, null, out strictPos))
            {
                return pos;
            }
            Debug.Log(strictPos);
            return strictPos;
        }

        // Use this for initialization
        void Start()
        {
            rectTrans = GetComponent<RectTransform>();
            // These static-event subscriptions are removed in OnDestroy, so a destroyed container
            // is not called back.
            RawPlayback.OnFileLoaded += RawPlayback_OnFileLoaded;
            RawPlayback.OnFileUnload += RawPlayback_OnFileUnload;
        }

        void OnDestroy()
        {
            RawPlayback.OnFileLoaded -= RawPlayback_OnFileLoaded;
            RawPlayback.OnFileUnload -= RawPlayback_OnFileUnload;
        }

        public void Update()
        {
            // Each frame, matches this rect's height to container's and keeps its own width.
            rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, container.rect.height);
        }

        private void RawPlayback_OnFileUnload()
        {
            Clean();
        }

        private void RawPlayback_OnFileLoaded()
        {
            Reset();
        }

        /// <summary>
        /// Clears all panels, then builds one active panel per region, so repeated calls never
        /// stack duplicates. It reads currentMetaFile.regions, so a meta file must be loaded.
        /// </summary>
        public void Reset()
        {
            Debug.Log("Reseting... regions");
            Clean();

            foreach (var reg in RawPlayback.currentMetaFile.regions)
            {
                RegionPanel r0 = Instantiate(regionPrefab);
                r0.gameObject.SetActive(true);
                r0.Init(reg, this);
                r0.transform.SetParent(container);
                regionPanels.Add(r0.gameObject);
            }
        }

        // The panels go at once: one left to the frame's end would still update, against a take
        // already unloaded.
        private void Clean()
        {
            foreach (GameObject t in regionPanels)
            {
                DestroyImmediate(t);
            }
            regionPanels.Clear();
        }

        private void sh()
        {
            Reset();
        }

    }

}
