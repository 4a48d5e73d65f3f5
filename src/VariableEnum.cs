using UnityEngine;

/// <summary>
/// Generic super class to load an enum into a scriptable object
/// Usage:
/// - Create an enum of the type of the Variable. 
/// - Derive from this class and add CreateAssetMenu to be able to create a variable.
/// - Link the enum to this Variable.
/// </summary>
public abstract class VariableEnum : ScriptableObject
{
    /// <summary>
    /// The enum is handled as a plain int, so derived classes convert it to and from their own
    /// enum.
    /// </summary>
    public abstract void SetValue(int value);
    public abstract int GetValue();
}
