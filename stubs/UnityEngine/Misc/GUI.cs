// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUILayout). There is no window: the frame loop
// calls OnGUI once a frame, after LateUpdate, and the labels, boxes, buttons and text fields each behaviour
// draws are kept from the last pass (the console's `gui` prints them); a button pressed from the console
// (`press`) returns true on the next pass. Textures and sliders draw nothing; fields return what they were given.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
    }

    public class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        internal readonly string type;
        internal readonly float value;
        internal GUILayoutOption(string type, float value) { this.type = type; this.value = value; }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; set; } = new GUISkin();
        public static void Label(Rect position, string text) { GUIPass.Draw(GUIPass.Quote(text)); }
        public static void Box(Rect position, string text) { GUIPass.Draw("box " + GUIPass.Quote(text)); }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
        public static bool Button(Rect position, string text) { return GUIPass.Button(text); }
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption("MaxHeight", maxHeight); }
        public static void Label(string text, params GUILayoutOption[] options) { GUIPass.Draw(GUIPass.Quote(text)); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUIPass.Button(text); }
        public static string TextField(string text, params GUILayoutOption[] options) { GUIPass.Draw("field " + GUIPass.Quote(text)); return text; }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        // What is drawn between these is one line of the pass.
        public static void BeginHorizontal(params GUILayoutOption[] options) { GUIPass.row++; }
        public static void EndHorizontal() { if (--GUIPass.row == 0) GUIPass.open = false; }
    }

    public static class GUILayoutUtility
    {
        public static Rect GetLastRect() { return new Rect(0f, 0f, 1f, 1f); }
    }

    // The OnGUI pass: what each behaviour drew, and the button the console pressed (its object and label).
    static class GUIPass
    {
        internal static Dictionary<MonoBehaviour, List<string>> drawn = new Dictionary<MonoBehaviour, List<string>>();
        internal static (GameObject scope, string label)? pressed;
        static List<string> lines;
        internal static int row;
        internal static bool open;
        static MonoBehaviour current;

        internal static void Run(IEnumerable<MonoBehaviour> behaviours)
        {
            var pass = new Dictionary<MonoBehaviour, List<string>>();
            foreach (var b in behaviours)
            {
                if (Lifecycle.Find(b.GetType(), "OnGUI", 0) == null || !b || !b.isActiveAndEnabled) continue;
                (current, lines, row, open) = (b, new List<string>(), 0, false);
                Lifecycle.Call(b, "OnGUI");
                if (lines.Count > 0) pass[b] = lines;
            }
            (current, lines, drawn, pressed) = (null, null, pass, null);
        }

        internal static void Draw(string item)
        {
            if (current == null) return;
            if (open) lines[lines.Count - 1] += " " + item;
            else { lines.Add(item); open = row > 0; }
        }

        internal static bool Button(string text)
        {
            Draw("[" + text + "]");
            if (current == null || pressed == null || pressed.Value.label != text || !current.transform.IsChildOf(pressed.Value.scope.transform)) return false;
            pressed = null;
            return true;
        }

        internal static string Quote(string s) { return "\"" + (s ?? "").Replace("\n", "\\n") + "\""; }
    }

    // The console's view of the pass: `gui [PATH]` prints what each behaviour under PATH drew in the last pass,
    // `press PATH LABEL` presses the button of that label that one of them drew.
    public static partial class EngineConsole
    {
        static IEnumerable<KeyValuePair<MonoBehaviour, List<string>>> Drawn(GameObject under)
        {
            return GUIPass.drawn.Where(d => d.Key && (under == null || d.Key.transform.IsChildOf(under.transform)));
        }

        static void Gui(GameObject under)
        {
            string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }
            foreach (var d in Drawn(under))
            {
                Console.WriteLine(PathOf(d.Key.transform) + " " + d.Key.GetType().Name + ":");
                foreach (var line in d.Value) Console.WriteLine("  " + line);
            }
            if (!Drawn(under).Any()) Console.WriteLine("nothing was drawn" + (under == null ? "" : " under " + under.name));
        }

        static void Press(GameObject under, string label)
        {
            if (!Drawn(under).Any(d => d.Value.Any(l => l.Contains("[" + label + "]")))) Console.WriteLine("no button " + label + " was drawn under " + under.name);
            else GUIPass.pressed = (under, label);
        }
    }
}
