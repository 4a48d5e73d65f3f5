namespace Jalvorix.Smartsuit.Usb
{
    /// <summary>
    /// For jobs that need no input, such as listing the ports.
    /// </summary>
    public class QueryEmpty
    {
    }
}
