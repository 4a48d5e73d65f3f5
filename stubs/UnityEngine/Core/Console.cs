// Stand-in for the Unity engine's screen, mouse and keyboard: the console commands ls, show, click, drag, hover, type, key and call (gui and press: Misc/GUI.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    // A PATH is a slash path of object names from a root object; a word with spaces is quoted ("Item 1: a");
    // NAME[i] is the i-th child of that name (from 0), for lists of copies of one template.
    public static partial class EngineConsole
    {
        static partial void More(string[] words, string line, ref bool handled)
        {
            var args = Words(line, out var ends);
            string At(int i) { return i < args.Count ? args[i] : throw new ArgumentException(args[0] + ": an argument is missing"); }
            handled = true;
            switch (args[0])
            {
                case "ls": if (args.Count > 1) List(Find(args[1]).transform, 0); else foreach (var r in Roots()) List(r.transform, 0); break;
                case "show": Show(Find(At(1))); break;
                case "click": Click(Find(At(1)), args.Count > 2 && args[2] == "right"); break;
                case "drag": Drag(Find(At(1)), Find(At(2))); break;
                case "type": Type(Find(At(1)), args.Count > 2 ? Unquote(line.Substring(ends[1]).Trim()) : ""); break;
                case "hover": Hover(args.Count > 1 ? Find(args[1]) : null); break;
                case "gui": Gui(args.Count > 1 ? Find(args[1]) : null); break;
                case "press": Press(Find(At(1)), Unquote(line.Substring(ends[1]).Trim())); break;
                case "key": At(1); foreach (var k in args.Skip(1)) Input.Press(Enum.TryParse<KeyCode>(k, true, out var key) ? key.ToString() : k); break;
                case "call": Call(Find(At(1)), At(2), At(3), args.Skip(4).ToArray()); break;
                default: handled = false; break;
            }
        }

        static List<string> Words(string line, out List<int> ends)
        {
            var words = new List<string>();
            ends = new List<int>();
            for (int i = 0; i < line.Length;)
            {
                if (line[i] == ' ') { i++; continue; }
                int start = i;
                if (line[i] == '"') { i = line.IndexOf('"', i + 1); i = i < 0 ? line.Length : i + 1; }
                else while (i < line.Length && line[i] != ' ') i++;
                words.Add(Unquote(line.Substring(start, i - start)));
                ends.Add(i);
            }
            return words;
        }
        static string Unquote(string s) { return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s.Trim('"'); }

        static IEnumerable<GameObject> Roots() { return Object.Live(typeof(GameObject)).Cast<GameObject>().Where(g => g.transform.parent == null); }
        static GameObject Find(string path)
        {
            var parts = path.Trim('/').Split('/');
            foreach (var root in Roots().Where(r => r.name == parts[0]))
            {
                var t = root.transform;
                for (int i = 1; t != null && i < parts.Length; i++) t = Nth(t, parts[i]);
                if (t != null) return t.gameObject;
            }
            throw new ArgumentException("no object " + path);
        }
        static Transform Nth(Transform parent, string part)
        {
            int open = part.LastIndexOf('['), n = 0;
            if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out n)) part = part.Substring(0, open);
            foreach (Transform child in parent) if (child.name == part && n-- == 0) return child;
            return null;
        }

        static void List(Transform t, int depth)
        {
            var go = t.gameObject;
            var shown = Shown(go);
            Console.WriteLine(new string(' ', 2 * depth) + go.name + (go.activeSelf ? "" : " (inactive)") + (shown == null ? "" : " = " + shown));
            foreach (Transform child in t) if (child) List(child, depth + 1);
        }
        static string Shown(GameObject go)
        {
            foreach (var c in go.GetComponents<Component>())
                switch (c)
                {
                    case InputField f: return Quote(f.text);
                    case Text x: return Quote(x.text);
                    case TMPro.TMP_Text x: return Quote(x.text);
                    case Toggle x: return x.isOn ? "on" : "off";
                    case Slider x: return x.value.ToString(CultureInfo.InvariantCulture);
                    case Dropdown x: return x.value < x.options.Count ? Quote(x.options[x.value].text) : x.value.ToString();
                }
            return null;
        }
        static string Quote(string s) { return "\"" + s + "\""; }

        static void Show(GameObject go)
        {
            var t = go.transform;
            Console.WriteLine(go.name + (go.activeInHierarchy ? "" : " (inactive)") + ": position " + t.localPosition + " rotation " + t.localEulerAngles + " scale " + t.localScale);
            if (t is RectTransform r)
                Console.WriteLine("  anchoredPosition " + r.anchoredPosition + " sizeDelta " + r.sizeDelta + " anchorMin " + r.anchorMin + " anchorMax " + r.anchorMax + " pivot " + r.pivot
                    + " rect " + new Vector2(r.rect.width, r.rect.height));
            foreach (var c in go.GetComponents<Component>().Where(c => !(c is Transform)))
            {
                var line = new StringBuilder(c.GetType().Name + (c is Behaviour b && !b.enabled ? " (disabled)" : "") + ":");
                foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    line.Append(" " + f.Name + "=" + Value(f.GetValue(c)));
                // The engine's own components keep their values in properties (those below Behaviour).
                if (c.GetType().Assembly == typeof(Object).Assembly)
                    foreach (var p in c.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                        if (p.CanWrite && p.GetIndexParameters().Length == 0 && (p.DeclaringType == c.GetType() || p.DeclaringType.IsSubclassOf(typeof(MonoBehaviour))))
                            line.Append(" " + p.Name + "=" + Value(p.GetValue(c)));
                Console.WriteLine("  " + line);
            }
        }
        static string Value(object v)
        {
            switch (v)
            {
                case null: return "null";
                case Object o: return o ? o.name : "null";
                case string s: return Quote(s);
                case float f: return f.ToString(CultureInfo.InvariantCulture);
                case IList l: return "[" + l.Count + "]";
                case Events.UnityEventBase _: return "(event)";
                default: return v.ToString();
            }
        }

        // As the input module does: down, up and click go to the nearest object up the tree that handles each.
        static void Click(GameObject go, bool right = false)
        {
            // Unity's input module casts a ray from the mouse to choose the object. Here the named
            // object gets the events whether or not something covers it or it takes raycasts, and
            // the pointer position is its transform position, not a screen point from the mouse.
            var data = new PointerEventData(EventSystem.current) { button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left, position = go.transform.position };
            data.pointerCurrentRaycast = new RaycastResult { gameObject = go, worldPosition = go.transform.position };
            var system = EventSystem.current;
            if (system != null && Handler<ISelectHandler>(go) != system.currentSelectedGameObject) system.SetSelectedGameObject(null, data);
            // In Unity, up and click go to the object that took the press, and click is sent only
            // if the release is over that object. Here each of the three goes to its own nearest
            // handler, all in this one call.
            bool handled = ExecuteEvents.Execute(Handler<IPointerDownHandler>(go), data, ExecuteEvents.pointerDownHandler);
            handled |= ExecuteEvents.Execute<IPointerUpHandler>(Handler<IPointerUpHandler>(go), data, (h, d) => h.OnPointerUp((PointerEventData)d));
            handled |= ExecuteEvents.Execute<IPointerClickHandler>(Handler<IPointerClickHandler>(go), data, (h, d) => h.OnPointerClick((PointerEventData)d));
            if (!handled) Console.WriteLine("nothing handles a click on " + go.name);
        }
        // A drag of FROM dropped on TO, as the input module does: begin drag, drag and end drag go to the nearest
        // object up the tree from FROM that handles the drag itself (IDragHandler), drop to the one from TO that
        // takes it; the pointer moves from FROM to TO. As a drag spans frames, the release (drop, end drag) comes
        // after this frame's Update.
        static void Drag(GameObject from, GameObject to)
        {
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = to.transform.position };
            var source = Handler<IDragHandler>(from);
            if (!source) Console.WriteLine("nothing drags " + from.name);
            // Unity's Input.mousePosition has no setter; this stub lets the pointer be moved by
            // writing it, so code reading it during the drag sees FROM at begin drag and TO
            // afterwards.
            Input.mousePosition = from.transform.position;
            // Unity's input module sends initialize potential drag on the press and begins a drag
            // only once the pointer passes the event system's drag threshold. Here no press is
            // sent, and begin drag and drag follow at once.
            ExecuteEvents.Execute<IBeginDragHandler>(source, data, (h, d) => h.OnBeginDrag((PointerEventData)d));
            Input.mousePosition = to.transform.position;
            data.delta = to.transform.position - from.transform.position;
            ExecuteEvents.Execute<IDragHandler>(source, data, (h, d) => h.OnDrag((PointerEventData)d));
            Engine.Later(0, () =>
            {
                try
                {
                    if (!ExecuteEvents.Execute<IDropHandler>(Handler<IDropHandler>(to), data, (h, d) => h.OnDrop((PointerEventData)d))) Console.WriteLine("nothing takes a drop on " + to.name);
                    ExecuteEvents.Execute<IEndDragHandler>(source, data, (h, d) => h.OnEndDrag((PointerEventData)d));
                }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            });
        }
        static GameObject Handler<T>(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (t.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }

        // As the input module does when the pointer moves: the objects it leaves get pointer exit and those
        // it comes onto get pointer enter, each from the object up the tree; no PATH leaves them all.
        static readonly List<GameObject> hovered = new List<GameObject>();
        static void Hover(GameObject go)
        {
            var data = new PointerEventData(EventSystem.current) { position = go ? (Vector2)go.transform.position : Vector2.zero };
            var now = new List<GameObject>();
            for (var t = go ? go.transform : null; t != null; t = t.parent) now.Add(t.gameObject);
            foreach (var old in hovered.Where(o => o && !now.Contains(o)))
                ExecuteEvents.Execute<IPointerExitHandler>(old, data, (h, d) => h.OnPointerExit((PointerEventData)d));
            foreach (var o in now.Where(o => !hovered.Contains(o)))
                ExecuteEvents.Execute<IPointerEnterHandler>(o, data, (h, d) => h.OnPointerEnter((PointerEventData)d));
            hovered.Clear();
            hovered.AddRange(now);
            if (go) Input.mousePosition = go.transform.position;
        }

        static void Type(GameObject go, string text)
        {
            var field = go.GetComponent<InputField>();
            if (field == null) throw new ArgumentException(go.name + " has no InputField");
            if (!field.Usable) Console.WriteLine(go.name + " is not interactable");
            else field.Type(text);
        }

        static void Call(GameObject go, string component, string method, string[] args)
        {
            var target = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == component)
                ?? throw new ArgumentException(go.name + " has no " + component);
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = target.GetType(); type != null; type = type.BaseType)
                // Overloads with typed parameters are tried before those taking strings, which any word converts to.
                foreach (var m in type.GetMethods(all).Where(m => m.Name == method && m.GetParameters().Length == args.Length)
                    .OrderBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(string))))
                {
                    object[] values;
                    try { values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray(); }
                    catch (SystemException) { continue; }
                    object result;
                    try { result = m.Invoke(m.IsStatic ? null : target, values); }
                    catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
                    if (m.ReturnType != typeof(void)) Console.WriteLine(Value(result));
                    return;
                }
            throw new ArgumentException(component + " has no method " + method + " taking " + args.Length + " argument(s) like these");
        }
        static object Convert(string s, System.Type type)
        {
            if (type == typeof(string)) return s;
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(bool)) return bool.Parse(s);
            return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }
    }
}
