/*
 * Holds the per-recording metadata: named time regions, the filter list and a body model per suit.
 * Playback drives the filters through the start, before-frame and after-frame passes. Each filter
 * call in those passes is wrapped, so one throwing filter is logged and the rest still run;
 * disposal and key sanitizing have no such guard. Region helpers look up, name and bound regions
 * on the recording timeline, and NotifyChange raises OnChange for any listeners.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

namespace Jalvorix.Studio
{
    [Serializable]
    public class RecMetaFile
    {

        public List<RecRegion> regions = new List<RecRegion>();
        public List<Filter> filters = new List<Filter>();
        public List<MetaBodyModel> bodyModels = new List<MetaBodyModel>();

        public delegate void MetaEvent();
        public event MetaEvent OnChange;

        public void NotifyChange()
        {
            if (OnChange == null) return;
            OnChange();
        }

        /// <summary>
        /// Returns the first entry whose suit name matches, or null. Before returning, it copies
        /// the stored colour onto the model itself, so the caller sees the colour kept in the
        /// metadata even if the shared BodyModel was changed elsewhere.
        /// </summary>
        public BodyModel GetBodyModelForSuit(string suitname)
        {
            foreach (MetaBodyModel model in bodyModels)
            {
                if (model.suitname == suitname)
                {
                    if (model.bodyModel != null)
                    {
                        model.bodyModel._Color = model.color;
                    }
                    return model.bodyModel;
                }
            }
            return null;
        }

        /// <summary>
        /// Updates the matching entry in place or appends a new one, so a suit name set only
        /// through here appears once. bm must be non-null because its colour is copied into the
        /// entry.
        /// </summary>
        public void SetBodyModelForSuit(string suitname, BodyModel bm)
        {
            MetaBodyModel model = new MetaBodyModel();
            bool found = false;
            foreach (MetaBodyModel mod in bodyModels)
            {
                if (mod.suitname == suitname)
                {
                    model = mod;
                    found = true;
                    break;
                }
            }
            if (!found) bodyModels.Add(model);
            model.suitname = suitname;
            model.bodyModel = bm;
            model.color = bm._Color;
        }

        public void ExecuteFiltersAfterFrame(float normalizedTime, int currentFrame, Frame frame)
        {
            foreach (Filter filter in filters)
            {
                if (filter.active)
                    try
                    {
                        filter.PAfterFrame(normalizedTime, currentFrame, frame);
                    } catch (Exception e) {
                        Debug.LogError("Failed to process filter.AfterFrame " + filter.Title + "\n" + e.Message + "\n" + e.StackTrace);
                    }
            }
        }

        public void DisposeFilters()
        {
            foreach (Filter filter in filters)
            {
                filter.PDestroy();
            }
        }

        public void SanitizeFilterKeys()
        {
            foreach (Filter filter in filters)
            {
                filter.PSanitizeKeys();

            }
        }

        public void ExecuteFiltersBeforeFrame(float normalizedTime, int currentFrame)
        {
            foreach (Filter filter in filters)
            {
                if (filter.active)
                    try
                    {
                        filter.PBeforeFrame(normalizedTime, currentFrame);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to process filter.BeforeFrame" + filter.Title + "\n" + e.Message + "\n" + e.StackTrace);
                    }
            }
        }

        /// <summary>
        /// Unlike the frame passes, Start runs on every filter, active or not.
        /// </summary>
        public void ExecuteFilterStart() {
            foreach (Filter filter in filters)
            {
                try
                {
                    filter.PStart();
                }
                catch (Exception e)
                {
                    Debug.LogError("Failed to process filter.Start " + filter.Title + "\n" + e.Message + "\n" + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Both ends are inclusive, so at a time shared by two touching regions the one earlier in
        /// the list is returned.
        /// </summary>
        public RecRegion GetRegionByTime(float time)
        {
            foreach (RecRegion rgn in regions)
            {
                if (rgn.EndTime >= time && rgn.StartTime <= time)
                {
                    return rgn;
                }
            }
            return null;
        }

        public bool RegionNameExists(string name)
        {
            foreach (RecRegion rgn in regions)
            {
                if (rgn.name == name)
                {
                    return true;
                }
            }
            return false;   
        }


        /// <summary>
        /// The counter is raised before the first check, so suffixes start at -2: with "Take" and
        /// "Take-2" taken, the result is "Take-3".
        /// </summary>
        public string MakeUniqueRegionName(string basename)
        {
            List<string> names = new List<string>();
            foreach (RecRegion rgn in regions)
            {
                names.Add(rgn.name);
            }
            if (!names.Contains(basename)) return basename;
            int i = 1;
            string name = basename + "-" + i;
            do
            {
                i++;
                name = basename + "-" + i;
            } while (names.Contains(name));
            return name;
        }


        /// <summary>
        /// Returns the free span around a region. The start bound is the latest end among regions
        /// wholly before it plus buffer, and the end bound is the earliest start among regions
        /// wholly after it minus buffer; they default to 0 and the recording's duration. Regions
        /// overlapping it count for neither side. Example: duration 10, buffer 0.1, others at [1,2]
        /// and [6,8], region [3,5] gives [2.1, 5.9].
        /// </summary>
        public float[] GetRegionLimits(RecRegion region, RecInfo recInfo, float buffer)
        {
            //0 means empty left space
            float[] res = new float[2];
            res[0] = 0;
            res[1] = recInfo.Duration;
            foreach (RecRegion rgn in regions)
            {
                if (rgn == region) continue;
                if (rgn.EndTime <= region.StartTime && rgn.EndTime + buffer > res[0])
                {
                    res[0] = rgn.EndTime + buffer;
                }
                else if (rgn.StartTime >= region.EndTime && rgn.StartTime - buffer < res[1])
                {
                    res[1] = rgn.StartTime - buffer;
                }
            }
            return res;
        }
    }

    [Serializable]
    public class MetaBodyModel
    {
        public string suitname;
        public BodyModel bodyModel;
        public Color color;
    }

    [Serializable]
    public class RecRegion : IDatabaseType
    {
        public string name;
        public float StartTime;
        public float EndTime;

        public Guid Guid { get; set; }
        public int Version { get; set; }

        public float Duration
        {
            get
            {
                return EndTime - StartTime;
            }
        }
    }
}
