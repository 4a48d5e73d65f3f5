/// <summary>
/// Five socket values: the head, and each hand and foot by side.
/// </summary>
public enum PropSocket
{
    HEAD,
    LEFT_HAND,
    RIGHT_HAND,
    LEFT_FOOT,
    RIGHT_FOOT,
}
