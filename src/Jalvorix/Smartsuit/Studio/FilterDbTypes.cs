/*
 * Maps filters and their curves to database rows. FilterDbType holds a filter's title, actor,
 * enabled flag and serialized settings under the recording it belongs to. FilterCurveDbType holds
 * one curve per row, linked to its filter by FilterGuid and ordered by CurveIndex. Its key frames
 * are packed into a byte array and unpacked again by ToStudioCurve.
 */
using System;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Studio;
using UnityEngine;
using Filter = Jalvorix.Smartsuit.Studio.Filters.Filter;

namespace Jalvorix.Smartsuit.Studio
{
    public class FilterDbType : DatabaseType
    {
        public FilterDbType()
        {}
        
        /// <summary>
        /// The base constructor assigns a fresh Guid each time, so two rows built from the same
        /// filter get distinct keys.
        /// </summary>
        public FilterDbType(Filter filter, byte[] filterSettings, Guid recordingGuid, int version = 0)
            : base(filter.Title, version)
        {
            RecordingGuid = recordingGuid;
            Actor = filter.actorName;
            Enabled = filter.active;
            Settings = filterSettings;
        }
        
        public Guid RecordingGuid { get; set; }
        public string Actor { get; set; }
        public bool Enabled { get; set; }
        public byte[] Settings { get; set; }
    }
}

namespace Jalvorix.Studio
{
    /// <summary>
    /// Not a DatabaseType: its key is an auto-incremented int Id, which is what DeleteFilterKey
    /// deletes by.
    /// </summary>
    public class FilterCurveDbType
    {
        public FilterCurveDbType()
        { }
        
        public FilterCurveDbType(Guid filterGuid, int curveIndex, StudioCurve curve)
        {
            FilterGuid = filterGuid;
            CurveIndex = curveIndex;
            ColorR = curve.color.r;
            ColorG = curve.color.g;
            ColorB = curve.color.b;
            ColorA = curve.color.a;
            WholeKeys = curve.wholeKeys;
            
            // Keys are interleaved as time, value pairs. Example: keys (0, 1) and (0.5, 2) give
            // floats [0, 1, 0.5, 2], which is 4 floats and so 16 bytes. BlockCopy copies them in
            // the machine's native byte order.
            float[] keys = new float[curve.keys.Count * 2];
            for (int i = 0; i < curve.keys.Count; i++)
            {
                keys[2 * i + 0] = curve.keys[i].time;
                keys[2 * i + 1] = curve.keys[i].value;
            }
            Keys = new byte[keys.Length * sizeof(float)];
            Buffer.BlockCopy(keys, 0, Keys, 0, Keys.Length);
        }

        [SQLite4Unity3d.AutoIncrement]
        [SQLite4Unity3d.PrimaryKey]
        public int Id { get; set; }
        public Guid FilterGuid { get; set; }
        public int CurveIndex { get; set; }
        public float ColorR { get; set; }
        public float ColorG { get; set; }
        public float ColorB { get; set; }
        public float ColorA { get; set; }
        public bool WholeKeys { get; set; }
        public byte[] Keys { get; set; }

        public StudioCurve ToStudioCurve()
        {
            StudioCurve curve = new StudioCurve(WholeKeys, new Color(ColorR, ColorG, ColorB, ColorA));
            // Reverses the packing: 16 bytes give 4 floats, read two at a time into two
            // BezierFrames. Only time and value are stored, so any other frame fields come back at
            // their defaults.
            float[] keys = new float[Keys.Length / sizeof(float)];
            Buffer.BlockCopy(Keys, 0, keys, 0, Keys.Length);
            for (int i = 0; i < keys.Length; i += 2)
            {
                curve.keys.Add(new BezierFrame() { time = keys[i+0], value = keys[i+1] });
            }
            return curve;
        }
    }
}
