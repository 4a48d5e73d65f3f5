/*
 * Builds the filter UI at startup: the live filters dropdown, the playback rack with its hidden
 * row, timeline, key frame and settings-panel templates, and the 3D gizmo drawers. Each object is
 * made through the Ui and Child helpers and given the components and references its runtime code
 * reads. Templates are hidden so that only their copies run. Events are not bound with delegates
 * here. Listen attaches a PersistentListener that names the event, target and method, and that
 * listener resolves them by reflection in Awake, so each copy of a template binds to its own
 * components. Switch, ParamField and FieldInput wrap Listen for the recurring patterns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Studio.Data.UI;
using Jalvorix.Smartsuit.Studio.Drawing;
using Jalvorix.Smartsuit.Studio.UI;
using Jalvorix.Smartsuit.Studio.Widgets;
using Object = UnityEngine.Object;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The filters' panels: the live filters list (a switch and the settings of each), the playback filter rack
    /// (FilterMasterPanel, shown with the advanced playback setting) with a dropdown whose switches add and remove
    /// filters on the playback actor, a row per filter with a timeline per curve (its key frames, and a settings
    /// panel built from the filter's parameters), the undo history (Ctrl+Z, Ctrl+Shift+Z), and the filters' gizmos.
    /// </summary>
    public static partial class StudioStart
    {
        /// <summary>
        /// The shared pieces link the parts: the compute painter is fetched once and passed into
        /// the timeline template, and both dropdowns read the same shared "filters" data, so the
        /// live list and the rack offer the same filters.
        /// </summary>
        static partial void CreateFilterPanels(Transform ui)
        {
            Ui<RectTransform>(ui, "History").gameObject.AddComponent<CommandBehaviour>();
            // One DrawingColumnsCompute asset serves the column drawing and the curve region of
            // every timeline copy.
            var paint = Asset<DrawingColumnsCompute>("ComputeColumnDrawTexture");
            paint.shader = new ComputeShader();

            // The live filters: a switch per filter that supports live, and the settings its live actors copy.
            var live = Ui<StudioDropdown>(ui, "LiveFilters");
            live.gameObject.AddComponent<DropdownDataBasic>().data = Shared<FilterData>("filters");
            // true marks this as the live list's item; the rack's dropdown gets an item built with
            // false.
            var liveFilter = FilterItem(live, true);
            var liveSettings = Ui<RectTransform>(liveFilter.transform, "SettingsPanel");
            var open = Ui<Button>(liveFilter.transform, "Settings");
            liveFilter.settingsButton = open.gameObject;
            // The Settings button carries two listeners: one opens the filter's options, and the
            // other passes the fixed argument "true", which PersistentListener converts to bool
            // for SetActive, showing the settings panel.
            Listen(open, "onClick", liveFilter, "OpenFilterOptions");
            Listen(open, "onClick", liveSettings.gameObject, "SetActive", "true");
            FilterPanelTemplate(liveSettings);
            // Hidden after it is built, so it shows only when Settings is pressed.
            liveSettings.gameObject.SetActive(false);

            var master = Ui<FilterMasterPanel>(ui, "Filters");
            var dropdown = Ui<StudioDropdown>(master.transform, "Add");
            // Unlike the live list, the rack's dropdown takes its data from a memory-setting
            // source bound to SELECTED_FILTER, fed with the same shared filter list.
            var data = dropdown.gameObject.AddComponent<DropdownDataMemorySetting>();
            data.setting = MemoryBehavior.StudioMemorySetting.SELECTED_FILTER;
            data.data = Shared<FilterData>("filters");
            FilterItem(dropdown, false);
            // The rack's AddSelected and Preprocess children are bound by name to
            // FilterMasterPanel's AddFilter and PreProcessAll.
            Call(master.transform, "AddSelected", master, "AddFilter");
            Call(master.transform, "Preprocess", master, "PreProcessAll");

            master.container = Ui<RectTransform>(master.transform, "Rows");
            var row = master.timeline = Ui<FilterTimelineContainer>(master.container, "FilterRow");
            // The row is hidden before anything is added to it, so the listeners added to it and
            // to its timeline stay asleep and wake only in copies whose fields are already filled.
            row.gameObject.SetActive(false);
            row.filterTimelineContainer = Ui<RectTransform>(row.transform, "Timelines");
            row.bubble = Ui<FilterDebugBubble>(row.transform, "DebugBubble");
            row.bubble.bubble = Ui<Text>(row.bubble.transform, "Text");
            // The debug bubble starts hidden in every row copy.
            row.bubble.gameObject.SetActive(false);
            // The timeline template is the prefab the row copies per curve, and it shares the
            // painter with every copy.
            row.timelinePrefab = FilterTimelineTemplate(row, paint);
            FilterGizmos();
        }

        // What a filter's Gizmo switch shows in the 3D view (blank placeholder art): the lines (DriftFix's floor
        // line, Locomotion's trajectory), the arrows (Arrow.I: Walk, InspectSensors' raw view), Locomotion's foot
        // gizmos, and the position widget template that a filter's widget fields copy, with its axis handles named as
        // the widget reads them.
        static void FilterGizmos()
        {
            // The default line is the LineRenderer on the Lines object itself, while Floor and
            // Trajectory are its children; all three are set in one tuple assignment.
            var lines = Child("Lines").AddComponent<LineDrawer>();
            (lines.defaultLine, lines.FloorLine, lines.trajectoryLine) = (lines.GetComponent<LineRenderer>(), Child<LineRenderer>(lines.transform, "Floor"), Child<LineRenderer>(lines.transform, "Trajectory"));
            Add<Arrow>("Arrow", a => a._arrow = new Arrow.meshGroup { mesh = new Mesh(), material = new Material(Shader.Find("Standard")) });
            Add<GizmoDrawer>("Gizmos", g =>
            {
                (g.Cube, g.Sphere) = (new Mesh(), new Mesh());
                // Cube is assigned first because each foot gizmo reuses it as its mesh; the two
                // gizmos, LeftFoot and RightFoot, each get their own Standard material.
                g.gizmos = new List<GizmoDrawer.StudioGizmo>(new[] { "LeftFoot", "RightFoot" }.Select(foot =>
                    new GizmoDrawer.StudioGizmo { name = foot, mesh = g.Cube, material = new Material(Shader.Find("Standard")) }));
            });
            var widget = Child("PositionWidget").AddComponent<PositionWidget>();
            widget.title = Child<TMPro.TextMeshPro>(widget.transform, "Title");
            // Three axes and three planes, each a child collider; no reference is kept, so the
            // children exist only by their names.
            foreach (var axis in new[] { "X", "Y", "Z", "XY", "XZ", "YZ" }) Child<BoxCollider>(widget.transform, axis);
        }

        // The list's item: the filter's name and the switch that adds or removes it.
        static DropdownItemFilter FilterItem(StudioDropdown list, bool forLive)
        {
            // The list template is hidden at once, and its Item toggle with a Label text is what
            // each entry of the list is copied from.
            var template = Ui<RectTransform>(list.transform, "Template");
            template.gameObject.SetActive(false);
            var item = Ui<Toggle>(template, "Item");
            Ui<Text>(item.transform, "Label");
            var filter = item.gameObject.AddComponent<DropdownItemFilter>();
            filter.forLive = forLive;
            // The item itself is the target of both handlers, so each copied entry calls its own
            // copy's methods.
            filter.toggle = Switch(item.transform, "Switch", filter, "EnableFilter", "DisableFilter");
            return filter;
        }

        // One curve of a filter: its key frames on the time track, the filter's switches and buttons
        // (on the first curve's row), and the settings panel with the filter's parameters.
        static FilterTimeline FilterTimelineTemplate(FilterTimelineContainer row, DrawingColumnsCompute paint)
        {
            var t = Ui<FilterTimeline>(row.transform, "Timeline");
            // Hidden before its parts are added, for the same reason as the row: its listeners
            // wake only in copies.
            t.gameObject.SetActive(false);
            t.title = Ui<Text>(t.transform, "Title");
            t.curveTitle = Ui<Text>(t.transform, "CurveTitle");
            t.timeTrans = Ui<RectTransform>(t.transform, "Time");
            t.cursor = Ui<RectTransform>(t.timeTrans, "Cursor");
            t.timeTrans.gameObject.AddComponent<FilterLine>();
            t.drawing = Ui<RawImage>(t.timeTrans, "Drawing").gameObject.AddComponent<RelativeColumnDrawing>();
            t.drawing.computePaint = paint;
            // isZoomable is set only on the column drawing, not on the curve region.
            t.drawing.isZoomable = true;
            t.bezier = Ui<RawImage>(t.timeTrans, "Curve").gameObject.AddComponent<FilterRegion>();
            t.bezier.img = t.bezier.GetComponent<RawImage>();
            t.bezier.computePaint = paint;
            // The minimum distance between keys is a constant reference of 2, not bound to a
            // shared variable.
            t.bezier.keysMinDistance = new FloatReference { constantValue = 2 };
            // Key frames are copied from a template made under the curve region itself.
            t.bezier.keyFramePrefab = KeyFrameTemplate(t.bezier.transform);
            t.timelineHider = Ui<Image>(t.timeTrans, "Hider").gameObject;
            t.needsPreprocessingInd = Ui<Image>(t.transform, "NeedsPreprocessing").gameObject;
            t.dirtyInd = Ui<Image>(t.transform, "Dirty").gameObject;

            var left = Ui<RectTransform>(t.transform, "Left");
            t.leftSide = left.gameObject;
            // Use calls the row container's EnableFilter and DisableFilter rather than the
            // timeline's; it starts on in the template, so copies start on.
            t.useToggle = Switch(left, "Use", row, "EnableFilter", "DisableFilter");
            t.useToggle.Toggle.isOn = true;
            t.gizmoToggle = Ui<Toggle>(left, "Gizmo");
            // The Toggle's onValueChanged carries a bool, so PersistentListener picks a ShowGizmos
            // with one parameter and passes the new state.
            Listen(t.gizmoToggle, "onValueChanged", t, "ShowGizmos");
            Call(left, "Settings", t, "OpenSettings");
            // Remove and ResetCurves go to the row, while Settings and AddKey act on this
            // timeline.
            Call(left, "Remove", row, "RemoveFilter");
            var right = Ui<RectTransform>(t.transform, "Right");
            t.rightSide = right.gameObject;
            Call(right, "AddKey", t, "CreateKeyOncurrentFrame");
            Call(right, "ResetCurves", row, "ResetFilterCurves");

            var settings = Ui<RectTransform>(t.transform, "SettingsPanel");
            t.settingsPanel = settings.gameObject;
            var blocker = Ui<Button>(settings, "Blocker");
            t.settingsBlocker = (RectTransform)blocker.transform;
            // The blocker's click passes the fixed "false" to SetActive, closing the panel.
            Listen(blocker, "onClick", settings.gameObject, "SetActive", "false");
            FilterPanelTemplate(settings);
            settings.gameObject.SetActive(false);
            return t;
        }

        static StudioKeyFrame KeyFrameTemplate(Transform region)
        {
            // Hidden at once; the region copies it per key frame.
            var key = Ui<Image>(region, "KeyFrame").gameObject.AddComponent<StudioKeyFrame>();
            key.gameObject.SetActive(false);
            key.group = key.gameObject.AddComponent<CanvasGroup>();
            // Every key frame copy refers to the same draggingKey variable, since the reference is
            // built from one shared asset.
            key.draggingKey = Ref<BoolReference, bool, BoolVariable>(Shared<BoolVariable>("draggingKey"));
            key.nonWholeKeyHandle = Ui<Image>(key.transform, "Handle").gameObject;
            var handle = key.horizontalHandle = Ui<Image>(key.transform, "HorizontalHandle").gameObject.AddComponent<ZoomHandler>();
            var look = handle.gameObject.AddComponent<StudioKeyFrameHorizontalHandle>();
            // The horizontal handle's pointer and drag events go to the key frame, and its begin
            // and end drag also go to the handle's look component, so one handle event can call
            // two methods.
            Listen(handle, "OnPointerDownHandler", key, "HorizontalHandle_OnPointerDownHandler");
            Listen(handle, "OnBeginDragHandler", key, "HorizontalHandle_OnBeginDragHandler");
            Listen(handle, "OnBeginDragHandler", look, "Handler_OnBeginDragHandler");
            Listen(handle, "OnDragHandler", key, "HorizontalHandle_OnDragHandler");
            Listen(handle, "OnEndDragHandler", key, "HorizontalHandle_OnEndDragHandler");
            Listen(handle, "OnEndDragHandler", look, "Handler_OnEndDragHandler");
            return key;
        }

        // The filter's parameters: FilterPanel copies a field template per parameter into "Fields".
        static FilterPanel FilterPanelTemplate(Transform parent)
        {
            var panel = Ui<FilterPanel>(parent, "FilterPanel");
            panel.fitter = panel.gameObject.AddComponent<ContentSizeFitter>();
            panel.title = Ui<Text>(panel.transform, "Title");
            var active = Ui<Button>(panel.transform, "Active").gameObject.AddComponent<ToggleButton>();
            active.bgImg = active.gameObject.AddComponent<Image>();
            // Two states in order, green "Active" first and light grey "Inactive" second; the
            // empty arrays give each state no silent triggers and no generic actions.
            foreach (var (color, tip) in new[] { (Colors.Green, "Active"), (Colors.LightGrey, "Inactive") })
                active._states.Add(new ToggleButton.ToggleState { color = color, tooltip = tip, silentStateTrigger = new CompareState[0], onActivateGeneric = new GenericAction[0] });
            Listen(active.GetComponent<Button>(), "onClick", active, "Toggle");
            // Clicking the button calls Toggle, and the ToggleButton's OnChange then calls the
            // panel's ToggleVisibility.
            Listen(active, "OnChange", panel, "ToggleVisibility");
            panel.toggleVisibilityButton = active;
            Call(panel.transform, "Remove", panel, "Remove");
            panel.container = Ui<RectTransform>(panel.transform, "Fields");
            // Apply is made inside Fields, the container that field copies are put into, and the
            // panel keeps its transform.
            panel.applyButton = Call(panel.container, "Apply", panel, "Apply").transform;

            // One field template per parameter type; each gets a Title text through ParamField and
            // has its inputs wired to the field's own SetValue, or to Execute for the button.
            panel.boolField = ParamField<FilterFieldBool>(panel, "Bool");
            panel.boolField.toggle = Ui<Toggle>(panel.boolField.transform, "Toggle");
            Listen(panel.boolField.toggle, "onValueChanged", panel.boolField, "SetValue");
            panel.floatField = ParamField<FilterFieldFloat>(panel, "Float");
            panel.floatField.input = FieldInput(panel.floatField, "Input");
            panel.intField = ParamField<FilterFieldInt>(panel, "Int");
            panel.intField.input = FieldInput(panel.intField, "Input");
            panel.stringField = ParamField<FilterFieldString>(panel, "String");
            panel.stringField.input = FieldInput(panel.stringField, "Input");
            panel.vector3Field = ParamField<FilterFieldVector3>(panel, "Vector3");
            // The three inputs each call the same field's SetValue when editing ends, and
            // PersistentListener picks the one-parameter SetValue with the edited text as its
            // argument.
            panel.vector3Field.inputX = FieldInput(panel.vector3Field, "X");
            panel.vector3Field.inputY = FieldInput(panel.vector3Field, "Y");
            panel.vector3Field.inputZ = FieldInput(panel.vector3Field, "Z");
            panel.buttonField = ParamField<FilterFieldButton>(panel, "Button");
            Listen(panel.buttonField.gameObject.AddComponent<Button>(), "onClick", panel.buttonField, "Execute");
            panel.dropdownField = ParamField<FilterFieldDropdown>(panel, "Dropdown");
            panel.dropdownField.dropdown = Ui<Dropdown>(panel.dropdownField.transform, "Options");
            // The options template is hidden, with an Item toggle and Label text inside, the same
            // layout the other dropdowns get.
            var options = Ui<RectTransform>(panel.dropdownField.dropdown.transform, "Template");
            options.gameObject.SetActive(false);
            Ui<Text>(Ui<Toggle>(options, "Item").transform, "Label");
            // onValueChanged passes the picked index to the field's SetValue.
            Listen(panel.dropdownField.dropdown, "onValueChanged", panel.dropdownField, "SetValue");
            return panel;
        }

        /// <summary>
        /// Makes the named child of the panel as a T and hands it to Assign under the member name
        /// "title", so any field type with a title member fits.
        /// </summary>
        static T ParamField<T>(FilterPanel panel, string name) where T : Component
        {
            var field = Ui<T>(panel.transform, name);
            Assign(field, "title", Ui<Text>(field.transform, "Title"));
            return field;
        }

        /// <summary>
        /// onEndEdit fires when editing ends, so a typed value reaches SetValue once per edit
        /// rather than on each keystroke.
        /// </summary>
        static InputField FieldInput(Component field, string name)
        {
            var input = Ui<InputField>(field.transform, name);
            Listen(input, "onEndEdit", field, "SetValue");
            return input;
        }

        // A switch whose on and off call the target's methods.
        static StudioToggle Switch(Transform parent, string name, Component target, string on, string off)
        {
            var toggle = Ui<Toggle>(parent, name).gameObject.AddComponent<StudioToggle>();
            Listen(toggle, "onEnableHandlers", target, on);
            Listen(toggle, "onDisableHandlers", target, off);
            return toggle;
        }

        static void Listen(Component source, string evt, Object target, string method, string argument = null)
        {
            // Each wire is a separate listener component on the source's object, and argument,
            // when not null, is a fixed string converted when the listener wakes. Awake reads
            // these fields, so they must be filled before it wakes, as they are when the object is
            // inactive and wakes later.
            var listener = source.gameObject.AddComponent<PersistentListener>();
            listener.source = source;
            listener.evt = evt;
            listener.target = target;
            listener.method = method;
            listener.argument = argument;
        }

        // An event of a UI component wired to a method, as a scene's persistent listener is (with its
        // fixed argument if it has one): copied with the prefab, its target in the copy if it was in the prefab.
        class PersistentListener : MonoBehaviour
        {
            public Component source;
            public Object target;
            public string evt, method, argument;

            void Awake()
            {
                // The event is looked up as a public property first, then as a public field of the
                // same name; a uGUI Button's onClick is a property, and a Toggle's onValueChanged
                // is a field.
                var e = source.GetType().GetProperty(evt)?.GetValue(source) ?? source.GetType().GetField(evt).GetValue(source);
                var add = e.GetType().GetMethod("AddListener");
                // These are the listener delegate's type arguments: none for UnityAction and one
                // for UnityAction<T>; for Toggle.onValueChanged, args is [bool].
                var args = add.GetParameters()[0].ParameterType.GetGenericArguments();
                // Among public methods with that name, the code takes the one whose parameter
                // count is nearest to 1 when there is a fixed argument, and otherwise nearest to
                // the event's argument count; OrderBy keeps ties in GetMethods order. Example:
                // SetActive with "true" scores |1 - 1| = 0.
                var m = target.GetType().GetMethods().Where(x => x.Name == method)
                    .OrderBy(x => Math.Abs(x.GetParameters().Length - (argument != null ? 1 : args.Length))).First();
                // The fixed argument is converted once, to the chosen method's first parameter
                // type: "true" becomes the bool true for SetActive.
                var fixedArgs = argument == null ? null : new[] { Convert.ChangeType(argument, m.GetParameters()[0].ParameterType) };
                Action<object[]> call = given =>
                {
                    // A fixed argument replaces what the event gives, and a method without
                    // parameters gets null. The reflection wrapper's inner exception is rethrown
                    // with its own stack, so callers see the method's exception.
                    try { m.Invoke(target, fixedArgs ?? (m.GetParameters().Length == 0 ? null : given)); }
                    catch (TargetInvocationException ex) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
                };
                // With has one type parameter, so it is built for events with one argument and
                // wraps each value into an object array for call.
                add.Invoke(e, new[] { args.Length == 0 ? (UnityAction)(() => call(null))
                    : typeof(PersistentListener).GetMethod("With", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(args).Invoke(null, new object[] { call }) });
            }

            static UnityAction<T> With<T>(Action<object[]> call) { return x => call(new object[] { x }); }
        }
    }
}
