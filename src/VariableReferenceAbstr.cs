/// <summary>
/// Empty, serializable abstract class that declares no fields or methods of its own.
/// </summary>
[System.Serializable]
public abstract class VariableReferenceAbstr
{

}
