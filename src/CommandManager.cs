/*
 * Static undo/redo history backed by a lazily created single instance that holds two stacks.
 * Execute pushes a command, runs it and empties the redo stack. Undo and Redo each pop from one
 * stack, run the command's step and push it onto the other. Either does nothing when its stack is
 * empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CommandManager
{
    private static CommandManager _i;

    private Stack<ICommand> forUndo = new Stack<ICommand>();

    private Stack<ICommand> forRedo = new Stack<ICommand>();

    public static int undoSize { get { return I.forUndo.Count; } }
    public static int redoSize { get { return I.forRedo.Count; } }
    private CommandManager() { }

    private static CommandManager I
    {
        get
        {
            if (_i == null) _i = new CommandManager();
            return _i;
        }
    }

    public static void Execute(ICommand command)
    {
        // The command is pushed before Do runs, so it stays in the history even if Do throws.
        I.forUndo.Push(command);
        command.Do();
        I.forRedo.Clear();
    }

    public static void Undo()
    {
        if (I.forUndo.Count > 0)
        {
            ICommand toUndo = I.forUndo.Pop();
            toUndo.Undo();
            I.forRedo.Push(toUndo);
        }
    }

    public static void Redo()
    {
        if (I.forRedo.Count > 0)
        {
            ICommand toRedo = I.forRedo.Pop();
            toRedo.Redo();
            I.forUndo.Push(toRedo);
        }
    }

    public static void Clear()
    {
        I.forRedo.Clear();
        I.forUndo.Clear();
    }
}
