/*
 * Implements the database contract on an SQLite file through SQLite4Unity3d, and can be created
 * from the Studio/Database asset menu. Init opens or creates the file under the persistent data
 * path and builds all tables only when the file is new. Domain objects are turned into the row
 * types of DatabaseTypes and FilterDbTypes before insert or update, and rows are turned back on
 * read. Inserts copy the generated Guid back into the domain object so later updates and reads can
 * find the row. Filters span two tables: one row per filter and one per curve.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Studio;
using SQLite4Unity3d;
using UnityEngine;
using Filter = Jalvorix.Smartsuit.Studio.Filters.Filter;
using Object = UnityEngine.Object;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "SQLiteHelper.Asset", menuName = "Studio/Database/SQLite Helper", order = 0)]
    public class SQLiteHelper : DatabaseHelper
    {
        /// <summary>
        /// Null until Init runs; every other member goes through it.
        /// </summary>
        private SQLiteConnection connection;

        public override void Init(string fileName)
        {
            var path = Application.persistentDataPath + "/" + fileName;
            // Checked before the connection opens, since opening creates the file. Tables are made
            // only for a new file; an existing file is used with whatever tables it already has.
            bool needInit = !File.Exists(path);
            connection = new SQLiteConnection(path, true);
            
            //create db tables if they don't exist yet
            if (needInit)
                CreateTables();
        }

        public override void InsertProject(ProjectFile project, Solution solution)
        {
            ProjectDbType projectDbType = new ProjectDbType(project, solution);
            connection.Insert(projectDbType);
            // The Guid is generated in the row's constructor; copying it back is how the caller
            // learns the project's key.
            project.Guid = projectDbType.Guid;
        }

        public override void InsertRecording(RecInfo recording, string projectFolder, Guid projectGuid, byte[] hash)
        {
            RecordingDbType recordingDbType = new RecordingDbType(recording, projectFolder, projectGuid, hash);
            connection.Insert(recordingDbType);
            
            recording.Guid = recordingDbType.Guid;
        }

        public override void InsertRegion(RecRegion region, Guid recordingGuid)
        {
            RegionDbType regionDbType = new RegionDbType(region, recordingGuid);
            connection.Insert(regionDbType);
        }

        public override void InsertFilter(Filter filter, byte[] filterSettings, Guid recordingGuid)
        {
            FilterDbType filterDbType = new FilterDbType(filter, filterSettings, recordingGuid);
            connection.Insert(filterDbType);
            
            // The filter row is inserted first so its Guid exists for the curve rows to reference.
            for (var i = 0; i < filter.curves.Count; i++)
            {
                StudioCurve studioCurve = filter.curves[i];
                // i is stored as CurveIndex so ReadFilters can restore the curves in this order.
                FilterCurveDbType curveDbType = new FilterCurveDbType(filterDbType.Guid, i, studioCurve);
                connection.Insert(curveDbType);
            }
        }

        public override int UpdateProject(ProjectFile project, Solution solution)
        {
            // The existing primary key is kept, so Update hits the stored row.
            ProjectDbType projectDbType = new ProjectDbType(project, solution);
            projectDbType.Guid = project.Guid;
            return connection.Update(projectDbType);
        }

        public override int UpdateRecordingVersion(Guid guid, int version)
        {
            // Parameterized update; returns the number of rows changed, 0 when no recording has
            // that Guid.
            var rowsUpdated = connection.Execute("UPDATE RecordingDbType SET Version = ? WHERE Guid = ?", version, guid);

            return rowsUpdated;
        }

        public override int UpdateRegion(RecRegion region, Guid recordingGuid)
        {
            RegionDbType regionDbType = new RegionDbType(region, recordingGuid);
            // Same key reuse as UpdateProject: without it the fresh Guid from the constructor
            // would match no row.
            regionDbType.Guid = region.Guid;
            return connection.Update(regionDbType);
        }
        
        public override int UpdateFilter(Filter filter, byte[] filterSettings, Guid recordingGuid, bool updateKeys = true)
        {
            return 0;
        }

        public override Guid ReadProjectGuid(string projectPath)
        {
            ProjectDbType project = connection
                .Table<ProjectDbType>()
                .Where(x => x.Name == projectPath)
                .FirstOrDefault();

            // Project rows store the solution path as Name, which is what this lookup matches.
            // Guid.Empty means no project has that path.
            return project == null ? Guid.Empty : project.Guid;
        }

        public override List<RecInfo> ReadRecordings(Guid projectGuid, string projectFolder = null)
        {
            List<RecordingDbType> recordingDbTypes = connection
                .Table<RecordingDbType>()
                .Where(x => x.ProjectGuid == projectGuid)
                .ToList();

            // With no folder given, the project row's Name, the solution path, becomes the prefix
            // for each stored relative path.
            if (projectFolder == null)
            {
                ProjectDbType dbType = connection.Get<ProjectDbType>(projectGuid);
                projectFolder = dbType.Name;
            }
            
            List<RecInfo> recordings = new List<RecInfo>();

            foreach (RecordingDbType recordingDbType in recordingDbTypes)
            {
                recordings.Add(recordingDbType.ToRecInfo(projectFolder));
            }

            return recordings;
        }

        public override Guid ReadRecordingGuid(string filePath, byte[] hash = null)
        {
            if (hash == null)
            {
                // Hashes the file at that path when the caller has no hash yet.
                hash = HashComputer.ComputeSHA1(filePath);
            }
            
            RecordingDbType recordingDbType = connection
                .Table<RecordingDbType>()
                .Where(x => x.Hash == hash)
                .FirstOrDefault();

            // Returns the first recording with an identical hash, so a moved or renamed file still
            // maps to its row; Guid.Empty when none matches.
            return recordingDbType == null ? Guid.Empty : recordingDbType.Guid;
        }

        public override List<RecRegion> ReadRegions(Guid recordingGuid)
        {
            List<RegionDbType> regionDbTypes = connection
                .Table<RegionDbType>()
                .Where(x => x.RecordingGuid == recordingGuid)
                .ToList();

            List<RecRegion> regions = new List<RecRegion>();

            foreach (RegionDbType region in regionDbTypes)
            {
                regions.Add(region.ToRecRegion());
            }

            return regions;
        }

        public override RecRegion ReadRegion(Guid regionGuid)
        {
            try
            {
                // Any failure, a missing row included, gives null instead of an exception.
                RegionDbType region = connection.Get<RegionDbType>(regionGuid);
                return region.ToRecRegion();
            }
            catch
            {
                return null;
            }
        }

        public override List<Filter> ReadFilters(Guid recordingGuid)
        {
            List<FilterDbType> filterDbTypes = connection
                .Table<FilterDbType>()
                .Where(x => x.RecordingGuid == recordingGuid)
                .ToList();

            List<Filter> filters = new List<Filter>();
            
            foreach (FilterDbType filterDbType in filterDbTypes)
            {
                // Rows without settings are skipped, so the list can be shorter than the rows
                // stored for the recording.
                if (filterDbType.Settings != null)
                {
                    // The settings bytes are read as ASCII text holding the filter's JSON.
                    string json = System.Text.Encoding.ASCII.GetString(filterDbType.Settings);
                    Filter filter = StudioJsonUtility.FromJSon<Filter>(json);
                    // The row's Guid replaces whatever the JSON held, so the curve lookup below
                    // and later calls use the stored key.
                    filter.Guid = filterDbType.Guid;

                    List<FilterCurveDbType> filterCurveDbTypes = connection
                        .Table<FilterCurveDbType>()
                        .Where(x => x.FilterGuid == filter.Guid)
                        .OrderBy(x => x.CurveIndex)
                        .ToList();

                    // Curves come only from the curve table, in CurveIndex order, and replace any
                    // curves the JSON carried.
                    filter.curves = new List<StudioCurve>();
                    foreach (FilterCurveDbType curveDbType in filterCurveDbTypes)
                    {
                        filter.curves.Add(curveDbType.ToStudioCurve());
                    }

                    filters.Add(filter);
                }
            }

            return filters;
        }

        public override int Delete<T>(Guid guid)
        {
            // Deletes by primary key and returns the count of rows removed.
            return connection.Delete<T>(guid);
        }

        public override int DeleteAll<T>()
        {
            return connection.DeleteAll<T>();
        }

        public override int DeleteFilterKey(int id)
        {
            // Curve rows are keyed by their int Id, not a Guid.
            return connection.Delete<FilterCurveDbType>(id);
        }

        public override int DeleteAllFilterKeys()
        {
            // Clears the curve rows of every filter.
            return connection.DeleteAll<FilterCurveDbType>();
        }

        public byte[] ReadRecordingHash(Guid guid)
        {
            RecordingDbType recording = connection.Get<RecordingDbType>(guid);
            return recording.Hash;
        }

        public void ExecuteRawSql(string query, params object[] args)
        {
            connection.Execute(query, args);
        }

        public T ExecuteRawSql<T>(string query, params object[] args)
        {
            // Returns the first column of the first row of the result.
            return connection.ExecuteScalar<T>(query, args);
        }

        public void SetTrace(bool trace, SQLiteConnection.TraceHandler handler )
        {
            if (trace)
            {
                connection.TraceEvent += handler;
            }
            else
            {
                // Removing works only with the same delegate instance that was added.
                connection.TraceEvent -= handler;
            }
        }

        public override void BeginTransaction()
        {
            // Pair with CommitTransaction; writes between the two are committed together.
            connection.BeginTransaction();
        }

        public override void CommitTransaction()
        {
            connection.Commit();
        }
        
        public override void Close()
        {
            connection.Close();
        }

        private void CreateTables()
        {
            connection.CreateTable<ProjectDbType>();
            connection.CreateTable<RecordingDbType>();
            connection.CreateTable<RegionDbType>();
            connection.CreateTable<FilterDbType>();
            connection.CreateTable<FilterCurveDbType>();
            connection.CreateTable<CommentDbType>();
        }
    }
}
