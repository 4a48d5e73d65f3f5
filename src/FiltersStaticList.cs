/*
 * A Unity asset that stores a serialized list of default filter names; each read of DefaultFilters
 * returns a new array copy.
 */
using System.Collections.Generic;
using UnityEngine;

using Debug = UnityEngine.Debug;

[CreateAssetMenu(fileName = "FiltersStaticList.Asset", menuName="Studio/Filters/Filters static list", order = 0)]
public class FiltersStaticList : ScriptableObject {
    [SerializeField] public List<string> defaultFilters = new List<string>();

    public string[] DefaultFilters => defaultFilters.ToArray();
}
