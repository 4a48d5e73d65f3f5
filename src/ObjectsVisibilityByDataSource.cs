/*
 * Each LateUpdate, including in the editor, shows the listed objects when the source is empty and
 * visibleIfEmpty is set, or when it has items and visibleIfEmpty is clear.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;

[ExecuteInEditMode]
public class ObjectsVisibilityByDataSource : MonoBehaviour
{
    public StudioData source;

    [Space(20)]
    public List<GameObject> objects;


    public bool visibleIfEmpty = true;


    void LateUpdate()
    {
        foreach (var obj in objects)
        {
            obj.SetActive(visibleIfEmpty && source.Count == 0 || !visibleIfEmpty && source.Count > 0);
        }
    }
}
