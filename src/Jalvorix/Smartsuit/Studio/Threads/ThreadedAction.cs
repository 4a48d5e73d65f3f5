/*
 * Parameterless delegate for work handed to threads.
 */
namespace Jalvorix.Smartsuit.Studio.Threads {
    public delegate void ThreadedAction();
}
