/*
 * Base for undoable commands. Do runs only the subclass action. Undo and Redo run the subclass
 * step and then fire the optional callbacks, the specific one first and the shared undo-or-redo
 * one second. The setters return the command, so callbacks can be chained before execution.
 */
using UnityEngine;

public abstract class CommandAbstract : ICommand
{
    private System.Action OnUndoAction;
    private System.Action OnRedoAction;
    private System.Action OnUndoOrRedoAction;

    public void Do()
    {
        DoInternal();
    }

    public void Redo()
    {
        RedoInternal();
        OnRedoAction?.Invoke();
        OnUndoOrRedoAction?.Invoke();
    }

    public void Undo()
    {
        UndoInternal();
        OnUndoAction?.Invoke();
        OnUndoOrRedoAction?.Invoke();
    }

    /// <summary>
    /// Each setter replaces any earlier callback instead of adding to it.
    /// </summary>
    public ICommand OnUndo(System.Action action)
    {
        OnUndoAction = action;
        return this;
    }

    public ICommand OnRedo(System.Action action)
    {
        OnRedoAction = action;
        return this;
    }

    public ICommand OnUndoOrRedo(System.Action action)
    {
        OnUndoOrRedoAction = action;
        return this;
    }

    protected abstract void DoInternal();
    protected abstract void RedoInternal();
    protected abstract void UndoInternal();
}
