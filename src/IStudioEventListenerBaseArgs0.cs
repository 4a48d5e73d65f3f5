/// <summary>
/// What a StudioEventBaseArgs0 calls on each registered listener when it is raised.
/// </summary>
public interface IStudioEventListenerBaseArgs0
{
    void OnEventRaised();
}
