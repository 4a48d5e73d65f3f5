/*
 * Inspector-driven bench for the SQLiteHelper database: ticking a public bool asks Update to run
 * one action. Actions open or close "test.db", insert generated data, update, read or delete fixed
 * rows, vacuum, change the journal mode, or round-trip a filter through its byte encoding. Update
 * runs at most one action per frame; open/close and the CRUD actions take priority over vacuum,
 * journal mode, the filter test and the misc hash fetch, in that order. CRUD actions go through
 * RunTest, which times them, optionally wraps them in one transaction and clears their flags
 * afterwards.
 */
using SQLite4Unity3d;
using UnityEngine;
using Jalvorix.Studio;
using System;
using Jalvorix.Smartsuit.Studio.Filters;
using System.Collections.Generic;
using System.Text;

namespace Jalvorix.Smartsuit.Studio
{
    public class SQLiteTester : MonoBehaviour
    {
        public SQLiteHelper dbHelper;
        public bool open;
        public bool insert;
        public bool update;
        public bool read;
        public bool delete;
        public bool readRegion;
        public bool readRecording;
        public bool vacuum;
        public bool setJournalMode;
        /// <summary>
        /// When true, each CRUD action runs between BeginTransaction and CommitTransaction, so its
        /// statements commit together.
        /// </summary>
        public bool useBeginCommit = true;

        public bool misc;

        private bool isOpen;
        private bool operationRunning;
        private Guid projectGuid;

        // Inputs
        public int insertProjects = 10;
        public int insertRecordingsPerProject = 10;
        public int insertRegionsPerRecording = 5;
        public int insertFiltersPerRecording = 1;
        public int insertKeysPerFilter = 10;
        public int updateCount = 100;
        public int readCount = 100;
        /// <summary>
        /// Any negative value deletes every row of every table; zero or more deletes one fixed
        /// region, and the number itself is not otherwise used.
        /// </summary>
        public int deleteCount = -1;
        public string RegionGuid = "971aff84-4312-4c0f-84db-38fc1e8c3775";
        /// <summary>
        /// Overwritten with the database's current mode each time the connection opens;
        /// SetJournalMode sends this text after checking it.
        /// </summary>
        public string journalMode = "DELETE";

        public bool testFilter;

        /// <summary>
        /// A one-byte value until the misc action replaces it with a hash read from the database,
        /// which ReadRecording then looks up.
        /// </summary>
        private byte[] recordingSha1 = new byte[] { 35 };


        private void Update()
        {
            if (operationRunning)
                return;

            // Open/close is detected by comparing the requested open flag with the tracked isOpen
            // state, not by a one-shot flag.
            if (open != isOpen || insert || update || delete || read || readRegion || readRecording)
                RunTest();
            else if (vacuum)
                Vacuum();
            else if (setJournalMode)
                SetJournalMode();

            else if (testFilter)
                TestFilter();

            else if (misc)
            {
                misc = false;
                // Picks one recording of a fixed project at random; Random.Range with int
                // arguments excludes the upper bound, so the index stays within 0 to Count-1.
                List<RecInfo> recList = dbHelper.ReadRecordings(new Guid("76aad4ec-9cd6-4e53-9ba1-0b1ff114fb71"));
                if (recList.Count > 0)
                {
                    recordingSha1 = dbHelper.ReadRecordingHash(recList[UnityEngine.Random.Range(0, recList.Count)].Guid);
                    Debug.LogError("Hash assigned");
                }

            }


        }

        private void RunTest()
        {
            operationRunning = true;
            Debug.LogError("Running Test..");
            float timeStart = Time.realtimeSinceStartup;

            // An open toggle takes the whole call; any CRUD flag set in the same frame is cleared
            // at the end without running.
            if (open != isOpen)
            {
                isOpen = open;
                if (open)
                {
                    dbHelper.Init("test.db"); ;

                    // Reads back the current journal mode so the inspector field shows it in upper
                    // case.
                    journalMode = dbHelper.ExecuteRawSql<string>("PRAGMA journal_mode").ToUpper();

                    dbHelper.SetTrace(true, TraceHandler);
                }
                else
                {
                    dbHelper.Close();
                }
            }
            else
            {
                if (useBeginCommit)
                    dbHelper.BeginTransaction();

                // Only the first set flag in this chain runs per call.
                if (insert)
                    TestInsert();
                else if (update)
                    TestUpdate();
                else if (delete)
                    TestDelete();
                else if (read)
                    TestRead();
                else if (readRegion)
                    ReadRegion();
                else if (readRecording)
                    ReadRecording();

                if (useBeginCommit)
                    dbHelper.CommitTransaction();
            }


            Debug.LogError("Test took: " + (Time.realtimeSinceStartup - timeStart).ToString("0.000000") + " sec");
            insert = update = delete = read = readRegion = readRecording = false;


            operationRunning = false;
        }

        private void TestInsert()
        {
            List<BezierFrame> keys = new List<BezierFrame>();
            for (int i = 0; i < insertKeysPerFilter; i++)
                keys.Add(new BezierFrame() { value = 0.235f, time = 0.1235f });

            // Every generated filter refers to this same curve list instance.
            List<StudioCurve> curves = new List<StudioCurve>() { new StudioCurve() { keys = keys } };

            // With the default inputs this writes 10 projects, 100 recordings, 500 regions and 100
            // filters, each filter carrying one curve of 10 identical keys.
            for (int projIndex = 0; projIndex < insertProjects; projIndex++)
            {
                var project = new ProjectFile()
                {
                    numOfRecordings = insertRecordingsPerProject,
                    exportFolder = "Export",
                    openHierarchy = new List<string> { "asidaois", "jisodajsd/asidjo", "okaspo/asdopd/asdp", "asdiojasdo" },
                    defaultProfileNames = new List<string> { "asidaois23v-43--34vt-3tv-3434t", "y7a8sdhasudhauid82-155" }
                };
                var solution = new Solution() { path = @"C:\Users\DemoUser\Documents\SmartsuitStudioProjects\TestProj", creationDate = new DateTime() };

                dbHelper.InsertProject(project, solution);


                for (int recIndex = 0; recIndex < insertRecordingsPerProject; recIndex++)
                {
                    RecInfo info = new RecInfo() { basename = "askpod" + projIndex + "as" + recIndex, fullpath = solution.path + "\\askpod" + projIndex + "as" + recIndex };
                    // Regions and filters below are tied to the recording through info.Guid.
                    dbHelper.InsertRecording(info, solution.path, project.Guid, HashComputer.RandomSHA1());

                    for (int regionIndex = 0; regionIndex < insertRegionsPerRecording; regionIndex++)
                        dbHelper.InsertRegion(new RecRegion() { name = "region-" + regionIndex, StartTime = 2.294f, EndTime = 3.63f }, info.Guid);

                    for (int filterIndex = 0; filterIndex < insertFiltersPerRecording; filterIndex++)
                    {
                        AutoWalkFilter filter = new AutoWalkFilter() { actorName = "a90ada90sdj", active = true, curves = curves };
                        byte[] filterBytes = System.Text.Encoding.ASCII.GetBytes(StudioJsonUtility.ToAssemblyString(filter));

                        dbHelper.InsertFilter(filter, filterBytes, info.Guid);
                    }
                }
            }
        }

        private void TestUpdate()
        {
            // Uses fixed region and owner Guids; the logged count tells how many rows matched.
            int changed = dbHelper.UpdateRegion(new RecRegion() { Guid = new Guid("8d89b634-0df3-4973-a71f-36672cffbcd7"), name = "region-asd", StartTime = 4.294f, EndTime = 6.63f }, new Guid("db12941c-dceb-4562-b968-02570ecc3619"));
            Debug.LogError("Updated rows: " + changed);
        }

        private void TestDelete()
        {
            if (deleteCount < 0)
            {
                // Deletion runs from the most detailed records up to projects, and each call's
                // returned count is logged.
                Debug.LogError("Deleted: " + dbHelper.DeleteAllFilterKeys() + " filter keys");
                Debug.LogError("Deleted: " + dbHelper.DeleteAll<FilterDbType>() + " filters");
                Debug.LogError("Deleted: " + dbHelper.DeleteAll<RegionDbType>() + " regions");
                Debug.LogError("Deleted: " + dbHelper.DeleteAll<RecordingDbType>() + " recordings");
                Debug.LogError("Deleted: " + dbHelper.DeleteAll<ProjectDbType>() + " projects");
            }
            else
            {
                int changed = dbHelper.Delete<RegionDbType>(new Guid("026fb6d4-cd15-4308-a549-a5e25266aff0"));
                Debug.LogError("Deleted rows: " + changed);
            }
        }

        private void TestRead()
        {
            projectGuid = dbHelper.ReadProjectGuid(@"C:\Users\DemoUser\Documents\SmartsuitStudioProjects\TestProj");
            Debug.LogError("Guid: " + projectGuid);
        }

        private void ReadRegion()
        {
            if (dbHelper.ReadRegion(new Guid(RegionGuid)) != null)
                Debug.LogError("Found region");
            else
                Debug.LogError("Didn't find region");
        }

        private void ReadRecording()
        {
            // Looks up a recording by hash alone, passing null as the first argument; Guid.Empty
            // counts as not found.
            if (dbHelper.ReadRecordingGuid(null, recordingSha1) != System.Guid.Empty)
                Debug.LogError("Found recording");
            else
                Debug.LogError("Didn't find recording");
        }

        private void Vacuum()
        {
            vacuum = false;
            dbHelper.ExecuteRawSql("vacuum");
        }

        private void SetJournalMode()
        {
            setJournalMode = false;
            string[] validModes = { "DELETE", "TRUNCATE", "PERSIST", "MEMORY", "WAL", "OFF" };
            if (journalMode == null || Array.IndexOf(validModes, journalMode.ToUpper()) < 0)
            {
                Debug.LogError("Invalid journal mode: " + journalMode);
                return;
            }
            Debug.LogError("Journal response: " + dbHelper.ExecuteRawSql<string>("PRAGMA journal_mode=" + journalMode));
        }

        private void TestFilter()
        {
            testFilter = false;
            // Round-trips the first filter of the currently played meta file through the same
            // string-to-ASCII-bytes path used when storing filters. It logs the length at each
            // step so any change in the string shows up.
            if (RawPlayback.currentMetaFile != null && RawPlayback.currentMetaFile.filters.Count > 0)
            {
                Filter filter = RawPlayback.currentMetaFile.filters[0];
                string filterString = StudioJsonUtility.ToAssemblyString(filter);
                Debug.LogError("ReflectionString (" + filterString.Length + "): " + filterString);
                byte[] filterAsBytes = System.Text.Encoding.ASCII.GetBytes(filterString);
                Debug.LogError("ByteArray Length: " + filterAsBytes.Length);
                string reconstructedString = System.Text.Encoding.ASCII.GetString(filterAsBytes);
                Debug.LogError("ReconstructedString (" + reconstructedString.Length + "): " + reconstructedString);

                // Deserializes back as the base Filter type; the logged type name shows which
                // concrete filter class was rebuilt.
                var f = StudioJsonUtility.FromJSon<Filter>(reconstructedString);
                Debug.LogError("type: " + f.GetType().Name);
                if (f.curves == null)
                    Debug.LogError("curves null");
                else
                    Debug.LogError("curves count: " + f.curves.Count);
                Debug.LogError("CurveCount: " + f.CurveCount);
            }
            else
            {
                Debug.LogError("Didn't find filter to test.");
            }
        }

        private void TraceHandler(string message)
        {
            Debug.LogError("Trace: " + message);
        }

        private void OnApplicationQuit()
        {
            // Closes the connection on quit only if this component opened it.
            if (isOpen)
            {
                dbHelper.Close();
            }
        }
    }
}
