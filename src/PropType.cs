/// <summary>
/// Kinds of prop; NONE is 0, so a default value means none.
/// </summary>
public enum PropType
{
    NONE = 0,
    STICK = 1,
}
