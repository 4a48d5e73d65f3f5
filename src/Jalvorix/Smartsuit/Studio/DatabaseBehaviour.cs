/*
 * Keeps a project database in step with the project opened in the studio. Start opens the database
 * and subscribes OnProjectChanged to project changes. On each change the handler either starts
 * project initialization and creates a hidden metadata folder, or reads the project Guid back and
 * starts a scan. The scan matches .srec files on disk to stored recordings by SHA-1 hash. Either
 * way it then sets up a FileSystemWatcher over the recordings folder, and OnApplicationQuit closes
 * the database and stops that watcher.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalvorix.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(ProjectInitializer))]
    public class DatabaseBehaviour : MonoBehaviour
    {
        public DatabaseHelper databaseHelper;
        public SolutionReference solution;
        public ProjectFileReference projectFile;

        /// <summary>
        /// Replaced on every project change; only the latest instance has events enabled.
        /// </summary>
        FileSystemWatcher projectWatcher;

        void Start()
        {
            databaseHelper.Init("projects.db");
            // Subscribing after Init means a change delivered through this listener finds the
            // database already open.
            projectFile.variable.OnChange.AddListener(OnProjectChanged);
        }

        /// <summary>
        /// A missing .telridex folder marks a project seen for the first time: it is initialized and the
        /// folder created. Otherwise the stored Guid is read back by solution path.
        /// </summary>
        void OnProjectChanged(ProjectFile proj)
        {
            string projectMetaPath = solution.Value.path + "/.telridex";

            if (!Directory.Exists(projectMetaPath))
            {
                // StartCoroutine runs Initialize up to its first yield straight away, so that part
                // runs before the metadata folder below exists.
                StartCoroutine(GetComponent<ProjectInitializer>().Initialize());

                DirectoryInfo di = Directory.CreateDirectory(projectMetaPath);
                // Marks the folder hidden as well as a directory; its existence is what the next
                // call to this handler tests.
                di.Attributes = FileAttributes.Directory | FileAttributes.Hidden;
            }
            else
            {
                proj.Guid = databaseHelper.ReadProjectGuid(solution.Value.path);
                StartCoroutine(RefreshFileTree());
            }

            WatchProjectFolder();
        }

        IEnumerator RefreshFileTree()
        {
            Debug.LogError("Refreshing file tree");
            List<RecInfo> recordings = databaseHelper.ReadRecordings(projectFile.Value.Guid);

            //refresh file infos 
            DirectoryInfo dirInfo = new DirectoryInfo(solution.Value.recordingsPath);
            // Recursive search, so recordings in any subfolder of the recordings path are scanned.
            FileInfo[] recFiles = dirInfo.GetFiles("*.srec", SearchOption.AllDirectories);

            foreach (FileInfo file in recFiles)
            {
                byte[] hash = HashComputer.ComputeSHA1(file);
                RecInfo matchingRecording = null;
                // find hash in existing rec infos
                foreach (RecInfo recording in recordings)
                {
                    // Compares the stored SHA-1 bytes with the file's, so identical content
                    // matches whatever the file's name or location.
                    if (recording.Hash.SequenceEqual(hash))
                    {
                        matchingRecording = recording;
                        break;
                    }
                }

                if (matchingRecording != null)
                {
                    // hash exists and has path different than file
                    if (file.FullName != matchingRecording.fullpath)
                    {
                        Debug.LogError("Recording had path changed from: " + matchingRecording.fullpath + " to " + file.FullName);
                    }

                    // remove matching hash from recInfos since the recording is already added in the db
                    recordings.Remove(matchingRecording);
                }
                else
                {
                    Debug.LogError("New recording found at: " + file.FullName);
                }
            }
            // The only yield comes after the loop, so the whole scan, hashing every file, runs in
            // the frame the coroutine is started.
            yield return null;
        }

        void WatchProjectFolder()
        {
            //stop watching
            if (projectWatcher != null)
                projectWatcher.EnableRaisingEvents = false;

            projectWatcher = new FileSystemWatcher();
            projectWatcher.Path = solution.Value.recordingsPath;
            projectWatcher.NotifyFilter = NotifyFilters.DirectoryName | NotifyFilters.FileName
                                          | NotifyFilters.LastWrite;
            projectWatcher.Filter = "*.srec";
            projectWatcher.IncludeSubdirectories = true;

            // add event handlers
            projectWatcher.Changed += OnProjectFolderChanged;
            projectWatcher.Created += OnProjectFolderChanged;
            projectWatcher.Deleted += OnProjectFolderChanged;
            projectWatcher.Renamed += OnProjectFolderRename;

            // begin watching
            projectWatcher.EnableRaisingEvents = true;
        }

        void OnProjectFolderChanged(object source, FileSystemEventArgs e)
        {
            // FileSystemWatcher raises its events on a worker thread, not Unity's main thread.
            Debug.LogError("OnProjectFolderChanged: " + e.FullPath + " " + e.ChangeType);
        }

        void OnProjectFolderRename(object source, RenamedEventArgs e)
        {
            Debug.LogError("File: " + e.OldFullPath + " renamed to: " + e.FullPath);
        }

        void OnApplicationQuit()
        {
            databaseHelper.Close();
            if (projectWatcher != null)
                projectWatcher.EnableRaisingEvents = false;
        }
    }
}
