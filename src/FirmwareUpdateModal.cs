using Jalvorix.Studio;

/// <summary>
/// The window that upgrades the hub; the BootloaderUpdatePanel inside it does the work.
/// </summary>
public class FirmwareUpdateModal : StudioPanel
{
    public static FirmwareUpdateModal I;

    void Awake()
    {
        I = this;
        HidePanel();
    }
}
