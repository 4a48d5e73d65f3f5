/// <summary>
/// An entry that a TreeEntryDisplay shows.
/// </summary>
public interface ITreeEntry
{
}
