/*
 * Checks ExpandToFitChildIfBool. When its BoolVariable turns true, the panel's LayoutElement
 * minHeight grows to the child's height over several frames; when it turns false, it shrinks back
 * to zero. Once the panel is destroyed, a change of the variable must no longer reach it.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests
{
    public class TweenTests
    {
        [Fact]
        public void PanelGrowsToItsChildOverFramesAndShrinksBack()
        {
            var expanded = ScriptableObject.CreateInstance<BoolVariable>();
            var panel = new GameObject("panel", typeof(RectTransform), typeof(LayoutElement));
            var child = new GameObject("child", typeof(RectTransform));
            child.transform.SetParent(panel.transform);
            ((RectTransform)child.transform).sizeDelta = new Vector2(100f, 80f);
            var fit = panel.AddComponent<ExpandToFitChildIfBool>();
            fit.expanded = expanded;
            // With one second of animation, frames run 5 ms apart by Until land at heights between
            // 0 and 80.
            fit.animationTime = 1f;
            var layout = panel.GetComponent<LayoutElement>();
            // One frame lets the component start before the variable changes.
            Scene.Frames(1);

            expanded.Value = true;
            bool between = false;
            // between keeps any frame whose height was strictly between 0 and 80, so growing in a
            // single jump fails. The wait ends only at exactly 80.
            Scene.Until(() => { between |= layout.minHeight > 0f && layout.minHeight < 80f; return layout.minHeight == 80f; });
            Assert.True(between);
            expanded.Value = false;
            Scene.Until(() => layout.minHeight == 0f);
            Object.Destroy(panel);
            Scene.Frames(1);
            expanded.Value = true; // a destroyed panel no longer listens
            // This frame must run without error after the change.
            Scene.Frames(1);
        }
    }
}
