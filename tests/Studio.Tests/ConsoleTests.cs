using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void ClickAndTypeReachTheControls()
        {
            var root = new GameObject("ConsoleRoot");
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            canvas.transform.SetParent(root.transform);
            var button = new GameObject("Record").AddComponent<Button>();
            button.transform.SetParent(canvas.transform);
            var field = new GameObject("Take Name").AddComponent<InputField>();
            field.transform.SetParent(canvas.transform);
            int clicks = 0;
            string ended = null;
            button.onClick.AddListener(() => clicks++);
            field.onEndEdit.AddListener(text => ended = text);

            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                EngineLoop.Command("click ConsoleRoot/Canvas/Record");
                EngineLoop.Command("type \"ConsoleRoot/Canvas/Take Name\" take one");
                EngineLoop.Command("ls ConsoleRoot");
                Scene.Frames(1);
            }
            finally { Console.SetOut(console); }

            Assert.Equal(1, clicks);
            Assert.Equal("take one", field.text);
            Assert.Equal("take one", ended);
            Assert.Contains("Take Name = \"take one\"", output.ToString());
            UnityEngine.Object.Destroy(root);
            Scene.Frames(1);
        }
    }
}
