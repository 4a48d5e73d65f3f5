/// <summary>
/// Keys the studio asks for by meaning; StudioInput maps each to keyboard keys.
/// </summary>
public enum StudioKey
{
    SPECIAL_KEY
}
