using UnityEngine;

/// <summary>
/// An aggregator for saving strings in a projectfile, Key Value
/// </summary>
public abstract class DropdownEntries : ScriptableObject
{
    /// <summary>
    /// This maps a displayed position to an enum value.
    /// </summary>
    public abstract int GetEnumIndex(int index);
    /// <summary>
    /// This maps a displayed position to an entry position.
    /// </summary>
    public abstract int GetEntryIndex(int index);
    public abstract int Count();
    public abstract string GetEntryDisplay(int index);
}
