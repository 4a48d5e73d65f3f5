/*
 * Serializable record of a project's name, recording count, export folder, open hierarchy and
 * default profile names, plus Guid and Version properties.
 */
using System;
using System.Collections.Generic;

namespace Jalvorix.Studio
{
    [Serializable]
    public class ProjectFile : IDatabaseType
    {
        public string projectName;
        public int numOfRecordings;
        public string exportFolder;
        public List<string> openHierarchy = new List<string>();
        public List<string> defaultProfileNames = new List<string>();

        public Guid Guid { get; set; }
        public int Version { get; set; }
    }
}
