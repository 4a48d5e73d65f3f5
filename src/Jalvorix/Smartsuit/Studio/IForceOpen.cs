namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// A panel that can be held open for a moment from outside (RecorderShowHide).
    /// </summary>
    public interface IForceOpen
    {
        void ForceOpen();
    }
}
