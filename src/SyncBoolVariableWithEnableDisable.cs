/*
 * Sets the BoolVariable true while this component is enabled and false when it is disabled.
 */
using UnityEngine;

public class SyncBoolVariableWithEnableDisable : MonoBehaviour
{
    public BoolVariable variable;

    void OnEnable()
    {
        variable.Value = true;
    }

    private void OnDisable()
    {
        variable.Value = false;
    }
}
