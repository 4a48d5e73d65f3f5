/*
 * Checks two shared pieces. The first test checks that CommandManager undoes in reverse order,
 * redoes in forward order, and ignores extra calls. The second checks that a StudioEvent reaches a
 * StudioEventListener only while the listener's object exists. Step writes every do, undo and redo
 * into a list shared with its test, so the order of calls can be compared as strings.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    public class SharedPiecesTests
    {
        /// <summary>
        /// A command that only logs, tagged with its name, so the order of calls shows in the log.
        /// </summary>
        class Step : CommandAbstract
        {
            readonly string name;
            readonly List<string> log;
            public Step(string name, List<string> log) { this.name = name; this.log = log; }
            protected override void DoInternal() { log.Add("do " + name); }
            protected override void UndoInternal() { log.Add("undo " + name); }
            protected override void RedoInternal() { log.Add("redo " + name); }
        }

        [Fact]
        public void CommandManagerUndoesAndRedoesInOrder()
        {
            var log = new List<string>();
            // CommandManager is static, so its stacks are emptied first; commands left by earlier
            // tests would change the log and undoSize.
            CommandManager.Clear();
            CommandManager.Execute(new Step("a", log));
            CommandManager.Execute(new Step("b", log));
            CommandManager.Undo();
            CommandManager.Undo();
            // Third undo with nothing left: the expected log has no entry for it, so an undo on an
            // empty stack must do nothing.
            CommandManager.Undo();
            CommandManager.Redo();
            CommandManager.Redo();
            // The third redo is likewise past the end and must add nothing.
            CommandManager.Redo();
            Assert.Equal(new[] { "do a", "do b", "undo b", "undo a", "redo a", "redo b" }, log);
            // After both redos, both commands are back on the undo stack.
            Assert.Equal(2, CommandManager.undoSize);
        }

        [Fact]
        public void EventReachesRegisteredListenersOnly()
        {
            var studioEvent = ScriptableObject.CreateInstance<StudioEvent>();
            var listener = new GameObject().AddComponent<StudioEventListener>();
            listener.Event = studioEvent;
            int calls = 0;
            listener.Response.AddListener(() => calls++);
            // One frame lets the new listener finish its startup before the first raise.
            Scene.Frames(1);
            studioEvent.Raise();
            Object.Destroy(listener.gameObject);
            // Unity's Destroy takes effect at the end of the frame, so one frame runs before the
            // second raise; calls staying at 1 shows the destroyed listener is no longer reached.
            Scene.Frames(1);
            studioEvent.Raise();
            Assert.Equal(1, calls);
        }
    }
}
