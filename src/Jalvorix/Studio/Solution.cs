/*
 * Identifies a project by its folder path, from which the display name and recordings path are
 * derived; AsValue also returns the path.
 */
using System;
using Jalvorix.Smartsuit;

namespace Jalvorix.Studio
{

    [Serializable]
    public class Solution : IValuable
    {
        public string path;
        public DateTime creationDate;
        public DateTime editDate;
        public bool deleted = false;

        public string name
        {
            get
            {
                return CrossPlatform.Filename(path);
            }
        }

        public string recordingsPath { get { return path; } }

        private static Solution _sandbox;
        /// <summary>
        /// Created on first access and cached, pointing at a "sandbox" folder under persistent
        /// data.
        /// </summary>
        public static Solution Sandbox { get {
            if (_sandbox == null)
            {
                Solution s = new Solution();
                s.path = CrossPlatform.PathPersistentData("sandbox");
                _sandbox = s;
            }
            return _sandbox;
        } }

        public string AsValue()
        {
            return path;
        }

    }

}
