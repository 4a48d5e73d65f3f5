using System;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    /// <summary>
    /// Thrown when a FilteredActor is asked for something its actor can't do, such as preprocessing
    /// the filters of a live actor.
    /// </summary>
    public class FilteredActorException : Exception
    {
        public FilteredActorException(string message) : base(message) { }
    }
}
