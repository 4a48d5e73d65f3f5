/*
 * Declares the storage contract the studio uses for projects, recordings, regions, filters and
 * filter curve keys, with SQLiteHelper as one implementation. Init has to run before any other
 * member, and Close ends the session. Inserts, updates, reads and deletes are split per record
 * kind, and update and delete methods return an int count from the backing store.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Studio;
using UnityEngine;
using Filter = Jalvorix.Smartsuit.Studio.Filters.Filter;

namespace Jalvorix.Smartsuit.Studio
{
    public abstract class DatabaseHelper : SourceStore
    {
        public abstract void Init(string fileName);

        public abstract void BeginTransaction();
        public abstract void CommitTransaction();

        public abstract void InsertProject(ProjectFile project, Solution solution);
        public abstract void InsertRecording(RecInfo recording, string projectFolder, Guid projectGuid, byte[] hash);
        public abstract void InsertRegion(RecRegion region, Guid recordingGuid);
        public abstract void InsertFilter(Filter filter, byte[] filterSettings, Guid recordingGuid);

        public abstract int UpdateProject(ProjectFile project, Solution solution);
        public abstract int UpdateRecordingVersion(Guid guid, int version);
        public abstract int UpdateRegion(RecRegion region, Guid recordingGuid);
        public abstract int UpdateFilter(Filter filter, byte[] filterSettings, Guid recordingGuid, bool updateKeys = true);

        public abstract Guid ReadProjectGuid(string projectPath);
        /// <summary>
        /// projectFolder is prepended to each stored relative path; when it is null, SQLiteHelper
        /// takes it from the project row.
        /// </summary>
        public abstract List<RecInfo> ReadRecordings(Guid projectGuid, string projectFolder = null);
        public abstract Guid ReadRecordingGuid(string filePath, byte[] hash = null);

        public abstract List<RecRegion> ReadRegions(Guid recordingGuid);
        public abstract RecRegion ReadRegion(Guid regionGuid);

        public abstract List<Filter> ReadFilters(Guid recordingGuid);

        /// <summary>
        /// T is limited to DatabaseType subclasses, whose rows are keyed by Guid; filter curve keys
        /// use int ids, hence the separate DeleteFilterKey.
        /// </summary>
        public abstract int Delete<T>(Guid guid) where T : DatabaseType;
        public abstract int DeleteAll<T>() where T : DatabaseType;
        public abstract int DeleteFilterKey(int id);
        public abstract int DeleteAllFilterKeys();

        public abstract void Close();
    }
}
