using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The hub configuration window; its fields edit the variables of HubInterface.networkConfig.
    /// </summary>
    public class UsbInterfacePanel : StudioPanel
    {
        public static UsbInterfacePanel I;

        void Awake()
        {
            I = this;
            HidePanel();
        }
    }
}
