/// <summary>
/// Lets a caller fit a prop of a given type into a socket.
/// </summary>
public interface IPropActivator
{
    void SetProp(PropSocket socket, PropType type);
}
