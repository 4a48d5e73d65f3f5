/*
 * Drives the studio UI widgets. Each fact creates a widget on a fresh GameObject, sets its
 * references directly, runs Scene.Frames, then checks the visible effect: colours, active flags,
 * RectTransform anchors, sizes and positions. BoolVariable, IntVariable and VariableSetter are
 * ScriptableObject instances that the widget and the test both hold, so changing them from the
 * test is how state reaches the widget. The header fact builds the whole studio with
 * StudioStart.CreateScene and resets the static isRecording flag before it ends. The hover fact
 * simulates the pointer with EngineLoop.Command.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests
{
    public class PanelsTests
    {
        [Fact]
        public void ToggleButtonBoolShowsTheStateOfItsVariable()
        {
            var variable = ScriptableObject.CreateInstance<BoolVariable>();
            var go = new GameObject("RecordToggle");
            var toggle = go.AddComponent<ToggleButtonBool>();
            toggle.variable = variable;
            toggle.bgImg = go.AddComponent<Image>();
            toggle.stateFalse = new BoolToggleState { color = Color.red };
            toggle.stateTrue = new BoolToggleState { color = Color.green };
            Scene.Frames(1);

            // Toggle flips the variable from false to true, and the background takes stateTrue's
            // colour.
            toggle.Toggle();
            Assert.True(variable.Value);
            Assert.Equal(Color.green, toggle.bgImg.color);
            variable.Value = false;
            // No frame runs between setting the variable and this check, so the widget must follow
            // a change of the variable at once.
            Assert.Equal(Color.red, toggle.bgImg.color);
            Object.Destroy(go);
        }

        [Fact]
        public void MenuButtonTintsItsGraphicsFromTheirOwnColour()
        {
            var go = new GameObject("Menu");
            var button = go.AddComponent<Button>();
            var icon = new GameObject("Icon").AddComponent<Image>();
            icon.transform.SetParent(go.transform);
            icon.color = new Color(1f, 0.5f, 0.5f, 1f);
            var menu = go.AddComponent<MenuButton>();
            Scene.Frames(1);

            // Passing null event data means MenuButton must not read anything from the pointer
            // event.
            menu.OnPointerDown(null);
            // The tint is the icon's own colour times the button's pressed colour and
            // colorMultiplier.
            Assert.Equal(new Color(1f, 0.5f, 0.5f, 1f) * button.colors.pressedColor * button.colors.colorMultiplier, icon.color);
            menu.OnPointerExit(null);
            // After exit, the same original icon colour is tinted with normalColor. The earlier
            // pressed tint is not compounded into it.
            Assert.Equal(new Color(1f, 0.5f, 0.5f, 1f) * button.colors.normalColor * button.colors.colorMultiplier, icon.color);
            Object.Destroy(go);
        }

        [Fact]
        public void ObjectsShowWhileTheirSetterHoldsTheVariable()
        {
            var tab = ScriptableObject.CreateInstance<IntVariable>();
            var setter = ScriptableObject.CreateInstance<VariableSetter>();
            setter.variable = tab;
            setter.value = 2;
            var page = new GameObject("SecondPage");
            var visibility = new GameObject("Tabs").AddComponent<ObjectsVisibilityBySetterState>();
            visibility.state = setter;
            visibility.objects = new List<GameObject> { page };
            Scene.Frames(1);
            // Until the setter writes 2 into the variable, the page stays hidden.
            Assert.False(page.activeSelf);

            setter.Set();
            Scene.Frames(1);
            Assert.True(page.activeSelf);
            Object.Destroy(page);
            Object.Destroy(visibility.gameObject);
        }

        [Fact]
        public void BlockScreenCentresItselfAndCoversTheScreen()
        {
            var block = new GameObject("Block", typeof(RectTransform)).AddComponent<BlockScreen>();
            Scene.Frames(1);
            var rect = (RectTransform)block.transform;
            Assert.Equal(new Vector2(0.5f, 0.5f), rect.anchorMin);
            Assert.Equal(new Vector2(0.5f, 0.5f), rect.anchorMax);
            // The block is square and five times the larger screen side, so it covers the screen
            // from the centre.
            Assert.Equal(Vector2.one * Mathf.Max(Screen.width, Screen.height) * 5, rect.sizeDelta);
            Object.Destroy(block.gameObject);
        }

        [Fact]
        public void GridFitSharesTheLeftoverWidthAmongItsCells()
        {
            var grid = new GameObject("Grid", typeof(RectTransform), typeof(GridLayoutGroup));
            var reference = (RectTransform)Child("Reference", grid).transform;
            reference.sizeDelta = new Vector2(900, 500);
            grid.AddComponent<GridFit>().gridSizeReference = reference;
            Scene.Frames(2);
            // Four 200 cells and three 22 spacings leave 34, a quarter to each cell.
            Assert.Equal(208f, grid.GetComponent<GridLayoutGroup>().cellSize.x);
            reference.sizeDelta = new Vector2(100, 500);
            Scene.Frames(1);
            // A reference too narrow for the cells brings the width back to 200 instead of keeping
            // the earlier 208.
            Assert.Equal(200f, grid.GetComponent<GridLayoutGroup>().cellSize.x);
            Object.Destroy(grid);
        }

        [Fact]
        public void AnchorTransformKeepsItsDistanceInsideTheTargetsSide()
        {
            var target = (RectTransform)new GameObject("AnchorTarget", typeof(RectTransform)).transform;
            // With pivot (0, 0) at (100, 50) and size 200 × 100, the target's bottom edge is at y
            // 50 and its top edge at y 150.
            target.pivot = Vector2.zero;
            target.sizeDelta = new Vector2(200, 100);
            target.position = new Vector3(100, 50, 0);
            var follower = new GameObject("Follower", typeof(RectTransform)).AddComponent<Jalvorix.UI.AnchorTransform>();
            // The follower finds its target by the name "AnchorTarget".
            follower.anchor = new Jalvorix.UI.Anchor { targetName = "AnchorTarget", side = Jalvorix.UI.AnchorLock.BOTTOM, distance = 10 };
            Scene.Frames(1);
            // BOTTOM puts the follower 10 inside from the bottom edge: 50 + 10 = 60.
            Assert.Equal(60f, follower.transform.position.y);
            follower.anchor.side = Jalvorix.UI.AnchorLock.TOP;
            Scene.Frames(1);
            // TOP puts it 10 inside from the top edge: 150 - 10 = 140.
            Assert.Equal(140f, follower.transform.position.y);
            Object.Destroy(follower.gameObject);
            Object.Destroy(target.gameObject);
        }

        static GameObject Child(string name, GameObject parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform);
            return go;
        }

        [Fact]
        public void TheHeadersRecIndicatorShowsOnlyWhileRecording()
        {
            var studio = StudioStart.CreateScene();
            var rec = studio.transform.Find("Canvas/Header/RecIndicator").gameObject;
            Scene.Frames(2);
            Assert.False(rec.activeSelf);

            // isRecording is static, so it is set back to false below to keep other facts from
            // seeing a recording state.
            StudioStart.isRecording.Value = true;
            Scene.Frames(1);
            Assert.True(rec.activeSelf);
            StudioStart.isRecording.Value = false;
            Scene.Frames(1);
            Assert.False(rec.activeSelf);
            Object.Destroy(studio);
            // Unity runs Destroy at the end of a frame, so one more frame removes the studio
            // before the next fact.
            Scene.Frames(1);
        }

        [Fact]
        public void AHoverShowsItsObjectsOnlyWhileItsStatePasses()
        {
            var card = new GameObject("HoverCard", typeof(RectTransform));
            var tool = Child("Tool", card);
            var state = card.AddComponent<CompareStateDiagnosticIsPlayback>();
            var hover = card.AddComponent<Jalvorix.UI.Effects.HoverEffect>();
            (hover.requiredState, hover.visibleOnHover) = (state, new[] { tool });
            Scene.Frames(1);
            Assert.False(tool.activeSelf);

            EngineLoop.Command("hover HoverCard");
            Scene.Frames(1);
            Assert.False(tool.activeSelf);
            var panel = new GameObject("Panel");
            // The DiagnosticsPanel is given an inactive panel; once it is the state's target, the
            // hovered card shows the tool.
            panel.SetActive(false);
            state.target = panel.AddComponent<DiagnosticsPanel>();
            Scene.Frames(1);
            Assert.True(tool.activeSelf);
            // Calling "hover" with no name ends the hover, which hides the tool again.
            EngineLoop.Command("hover");
            Scene.Frames(1);
            Assert.False(tool.activeSelf);
            Object.Destroy(card);
            Object.Destroy(panel);
        }
    }
}
