// Stand-in for the Unity engine: the player loop that calls the lifecycle, runs coroutines and reads the console.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace UnityEngine
{
    // What the program's start calls: Run() plays frames (about 60 a second) until quit; tests call Frame().
    public static class EngineLoop
    {
        static readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        static volatile bool quitting;
        public static int framesPerSecond = 60;

        public static void Run()
        {
            quitting = false;
            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; Quit(); });
            using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; Quit(); });
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
            }) { IsBackground = true }.Start();
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!quitting)
            {
                Frame();
                var wait = (int)(1000.0 * Time.frameCount / framesPerSecond - clock.ElapsedMilliseconds);
                if (wait > 0) Thread.Sleep(wait);
            }
            Engine.Shutdown();
        }

        // A console line, run on the loop's thread at the start of the next frame.
        public static void Command(string line) { lines.Enqueue(line); }
        public static void Quit() { quitting = true; }
        public static bool Quitting { get { return quitting; } }

        public static void Frame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            while (lines.TryDequeue(out var line)) EngineConsole.Execute(line);
            Engine.Frame();
            Input.EndFrame();
        }
    }

    static class Engine
    {
        internal static readonly List<Component> behaviours = new List<Component>();
        internal static readonly HashSet<Component> started = new HashSet<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(float time, Action action)> timers = new List<(float, Action)>();

        internal static void Register(Component c) { if (c is MonoBehaviour && !behaviours.Contains(c)) behaviours.Add(c); }
        internal static void Later(float seconds, Action action) { timers.Add((Time.time + seconds, action)); }

        static IEnumerable<MonoBehaviour> Running()
        {
            behaviours.RemoveAll(b => b.destroyed);
            return behaviours.ToArray().Cast<MonoBehaviour>();
        }

        static void Each(string method)
        {
            foreach (var b in Running())
            {
                if (!b || !b.isActiveAndEnabled) continue;
                if (!started.Contains(b)) { started.Add(b); Lifecycle.Call(b, "Start"); }
                if (b && b.isActiveAndEnabled) Lifecycle.Call(b, method);
            }
        }

        internal static void Frame()
        {
            Time.inFixed = true;
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Each("FixedUpdate");
                Resume(w => w is WaitForFixedUpdate);
            }
            Time.inFixed = false;
            Each("Update");
            foreach (var timer in timers.Where(t => t.time <= Time.time).ToList()) { timers.Remove(timer); timer.action(); }
            Resume(Ready);
            Each("LateUpdate");
            // Each enabled camera renders (nothing is drawn): the scripts on its object get OnPreRender first.
            foreach (var b in Running())
                if (b && b.isActiveAndEnabled && Lifecycle.Find(b.GetType(), "OnPreRender", 0) != null && b.GetComponent<Camera>() is Camera c && c.enabled) Lifecycle.Call(b, "OnPreRender");
            GUIPass.Run(Running().Where(b => started.Contains(b)));
            Resume(w => w is WaitForEndOfFrame);
            // Destroyed objects go only here, after OnGUI and end-of-frame coroutines; Unity
            // destroys them after the Update loop, before rendering.
            foreach (var o in pendingDestroy.ToList()) { pendingDestroy.Remove(o); if (o) o.DestroyNow(); }
        }

        static bool Ready(object wait)
        {
            switch (wait)
            {
                case WaitForSeconds w: return w.seconds <= Time.time;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case int frame: return frame < Time.frameCount;
                default: return false;
            }
        }

        internal static void Shutdown()
        {
            foreach (var b in Running()) if (b) Lifecycle.Call(b, "OnApplicationQuit");
            Application.RaiseQuitting();
            PlayerPrefs.Save();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var c = new Coroutine { owner = owner, routine = routine, method = method };
            if (routine == null) { c.done = true; return c; }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner && which(c))) c.stopped = true;
        }
        internal static bool Running(MonoBehaviour owner, string method)
        {
            return coroutines.Any(c => c.owner == (object)owner && c.method == method && !c.stopped && !c.done);
        }

        static void Resume(Func<object, bool> ready)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.stopped || !c.owner || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (!c.done && ready(c.waitingFor)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested at once.
        static void Step(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.stopped) { Finish(c); return; }
                if (!more) { c.stack.Pop(); continue; }
                var current = top.Current;
                if (current is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (current is WaitForSeconds w) current = new WaitForSeconds(Time.time + w.seconds);
                else if (current == null || !(current is YieldInstruction)) current = Time.frameCount;
                c.waitingFor = current;
                return;
            }
            c.done = true;
        }
    }

    // The console that stands in for the screen, mouse and keyboard: one command a line.
    public static partial class EngineConsole
    {
        public static void Execute(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            try
            {
                switch (words[0])
                {
                    case "quit": EngineLoop.Quit(); break;
                    default: if (!Other(words, line)) Console.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }

        static partial void More(string[] words, string line, ref bool handled);
        static bool Other(string[] words, string line) { bool handled = false; More(words, line, ref handled); return handled; }
    }
}
