/*
 * Each LateUpdate, sets every listed object active exactly when the setter state reports true.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectsVisibilityBySetterState : MonoBehaviour
{
    public VariableSetter state;
    public List<GameObject> objects;

    void LateUpdate()
    {
        foreach (var obj in objects)
        {
            obj.SetActive(state.IsTrue());
        }
    }
}
