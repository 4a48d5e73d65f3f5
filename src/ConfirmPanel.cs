using UnityEngine;
using UnityEngine.UI;

public class ConfirmPanel : Jalvorix.Studio.StudioPanel
{
    public Button apply, close, cancel;

    public virtual void ApplyButtonPressed()
    {
        //override this to do something.
    }

    public virtual void CloseButtonPressed()
    {
        //override this to do something.
    }

    public virtual void CancelButtonPressed()
    {
        //override this to do something.
    }


    /// <summary>
    /// Closing this panel always counts as a cancel, so subclasses see CancelButtonPressed after
    /// the base hide runs.
    /// </summary>
    public override void HidePanel(bool force = true)
    {
        base.HidePanel(force);
        CancelButtonPressed();
    }
}
