/*
 * Builds the studio scene and drives it frame by frame. It checks that UpdateAnyway fires once per
 * frame, that a task queued from another thread runs on the frame loop's thread, and that a
 * WaitForSeconds coroutine resumes only after real time has passed, not after a number of frames.
 */
using System.Collections;
using System.Threading;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    public class StartTests
    {
        [Fact]
        public void FrameLoopDrivesTheStartsObjects()
        {
            Scene.Frames(0);
            var studio = StudioStart.CreateScene();
            int updates = 0;
            StudioEngine.I.UpdateAnyway += () => updates++;
            bool resumed = false;
            StudioEngine.I.RunCoroutine(Wait(1f, () => resumed = true));
            int loopThread = Thread.CurrentThread.ManagedThreadId, ranOn = 0;
            // The task is queued from a separate thread, and that thread is joined before any
            // frame runs, so the task is already waiting when frames start.
            var queuer = new Thread(() => Dimon.AddDimonTask(() => ranOn = Thread.CurrentThread.ManagedThreadId));
            queuer.Start();
            queuer.Join();

            Scene.Frames(3);
            Assert.Equal(3, updates);
            Assert.Equal(loopThread, ranOn);
            // Three frames with no sleep between them should finish well within the one-second
            // wait, so the coroutine must not have resumed yet.
            Assert.False(resumed);
            // Until runs frames 5 ms apart for up to five seconds, which is enough time for the
            // one-second wait to end.
            Scene.Until(() => resumed);
            Object.Destroy(studio);
            Scene.Frames(1);
            // Unity's overloaded == reports a destroyed object as null, once the frame has run.
            Assert.True(studio == null);
            Scene.Clear();
        }

        static IEnumerator Wait(float seconds, System.Action then)
        {
            yield return new WaitForSeconds(seconds);
            then();
        }
    }
}
