/// <summary>
/// An undoable action: CommandManager calls Do once, then Undo and Redo in turn.
/// </summary>
public interface ICommand
{
    void Do();
    void Undo();
    void Redo();
}
