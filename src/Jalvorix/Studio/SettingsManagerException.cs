using System;

namespace Jalvorix.Studio
{
    /// <summary>
    /// Thrown when a setting has no default value or a default of another type than asked for.
    /// </summary>
    public class SettingsManagerException : Exception
    {
        public SettingsManagerException(string message) : base(message) { }
    }
}
