using UnityEngine;

/// <summary>
/// Sets an IntVariable to one value (e.g. the open tab); it is true while the variable holds it.
/// </summary>
[CreateAssetMenu(fileName = "VariableSetter.Asset", menuName = "Studio/Variables/Setter", order = 0)]
public class VariableSetter : ScriptableObject
{
    public IntVariable variable;
    public int value;

    public void Set() { variable.Value = value; }

    public bool IsTrue() { return variable.Value == value; }
}
