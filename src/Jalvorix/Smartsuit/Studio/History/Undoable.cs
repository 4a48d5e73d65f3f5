namespace Jalvorix.Smartsuit.Studio.History
{
    /// <summary>
    /// An entry of the edit history that a timeline can be told about.
    /// </summary>
    public abstract class Undoable
    {
    }
}
