/*
 * Defines the rows stored for projects, recordings, regions and comments. Each extends
 * DatabaseType, whose Guid is the primary key and is generated afresh by the named constructor.
 * sqlite-net builds rows read back through the parameterless constructors, which leave Guid empty.
 * Readers rely on the path forms these rows store: a project's Name is its solution path, and a
 * recording's Path is relative to its project folder.
 */
using System;
using SQLite4Unity3d;
using UnityEngine;

namespace Jalvorix.Studio
{
    public class DatabaseType
    {
        public DatabaseType()
        { }
        
        public DatabaseType(string name, int version = 0)
        {
            // A new Guid per construction; updaters overwrite it with the stored key before
            // calling Update.
            Guid = System.Guid.NewGuid();
            Name = name;
            Version = version;
        }
        
        [PrimaryKey] public Guid Guid { get; set; }
        public string Name { get; set; }
        public int Version { get; set; }
    }

    public class ProjectDbType : DatabaseType
    {
        public ProjectDbType()
        { }
        
        public ProjectDbType(string name, int recordCount, string exportFolder, string expandedFolders, int version = 0)
        : base(name, version)
        {
            RecordCount = recordCount;
            ExportFolder = exportFolder;
            ExpandedFolders = expandedFolders;
        }
        
        /// <summary>
        /// Name takes the solution path, which ReadProjectGuid matches on; Version starts at 0.
        /// </summary>
        public ProjectDbType(ProjectFile project, Solution solution) 
        : base(solution.path, 0)
        {
            RecordCount = project.numOfRecordings;
            ExportFolder = project.exportFolder;
            // Folder and profile lists are stored as single comma-joined strings, e.g. [a, b]
            // becomes "a,b".
            ExpandedFolders = string.Join(",", project.openHierarchy.ToArray());
            DefaultProfileNames = string.Join(",", project.defaultProfileNames.ToArray());
            CreationDate = solution.creationDate;
        }
        
        public int RecordCount { get; set; }
        public string ExportFolder { get; set; }
        public string ExpandedFolders { get; set; }
        public string DefaultProfileNames { get; set; }
        public DateTime CreationDate { get; set; }
        public int Revision { get; set; }
    }

    public class RecordingDbType : DatabaseType
    {
        public RecordingDbType()
        { }
        
        public RecordingDbType(RecInfo recording, string parentFolder, Guid projectGuid, byte[] hash)
        : base(CrossPlatform.Purename(recording.fullpath), recording.Version)
        {
            ProjectGuid = projectGuid;
            // Cuts by length alone. Example: parent "C:/Proj" and fullpath "C:/Proj/Recs/a.srec"
            // store "/Recs/a.srec", and ToRecInfo prepends the folder again. The round trip holds
            // only when fullpath starts with parentFolder.
            Path = recording.fullpath.Substring(parentFolder.Length);
            Hash = hash;
        }
        
        public Guid ProjectGuid { get; set; }
        public string Path { get; set; }
        
        /// <summary>
        /// Indexed because recordings are looked up by content hash.
        /// </summary>
        [Indexed]
        public byte[] Hash { get; set; }
        public int Revision { get; set; }

        /// <summary>
        /// Only Guid, name, full path and hash are copied back; ProjectGuid and Version stay in the
        /// row.
        /// </summary>
        public RecInfo ToRecInfo(string parentFolder)
        {
            RecInfo recInfo = new RecInfo();
            recInfo.Guid = Guid;
            recInfo.basename = Name;
            recInfo.fullpath = parentFolder + Path;
            recInfo.Hash = Hash;
            return recInfo;
        }
    }

    public class RegionDbType : DatabaseType
    {
        public RegionDbType()
        {}
        
        public RegionDbType(string title, float startTime, float endTime, int version = 0)
        : base(title, version)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public RegionDbType(RecRegion region, Guid recordingGuid)
        : base(region.name)
        {
            RecordingGuid = recordingGuid;
            StartTime = region.StartTime;
            EndTime = region.EndTime;
        }
        
        public Guid RecordingGuid { get; set; }
        public float StartTime { get; set; }
        public float EndTime { get; set; }

        public RecRegion ToRecRegion()
        {
            RecRegion recRegion = new RecRegion();
            // Carrying the Guid over lets UpdateRegion target the same row later.
            recRegion.Guid = Guid;
            recRegion.name = Name;
            recRegion.StartTime = StartTime;
            recRegion.EndTime = EndTime;
            return recRegion;
        }
    }

    public class CommentDbType : DatabaseType
    {
        /// <summary>
        /// Ties a timed text note to a recording through RecordingGuid.
        /// </summary>
        public CommentDbType(string name, string content, float time, Guid recordingGuid, int version = 0)
        : base(name, version)
        {
            RecordingGuid = recordingGuid;
            Content = content;
            Time = time;
        }
        
        public Guid RecordingGuid { get; set; }
        public Guid Parent { get; set; }
        public string Content { get; set; }
        public float Time { get; set; }
    }
}
