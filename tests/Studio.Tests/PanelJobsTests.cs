using System;
using System.IO;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Studio.Tests
{
    // The panels' jobs from the start's scene, through the console's commands.
    public class PanelJobsTests
    {
        static string Console(string line)
        {
            var output = new StringWriter();
            var console = System.Console.Out;
            System.Console.SetOut(output);
            try { EngineLoop.Command(line); Scene.Frames(1); }
            finally { System.Console.SetOut(console); }
            return output.ToString();
        }

        [Fact]
        public void AQuestionShowsItsTextAndTheAnswerReachesTheCaller()
        {
            var studio = StudioStart.CreateScene();
            Scene.Frames(1);
            var question = NotificationManager.I.ShowNotification(new NotificationOptions("Use the suit here?", false, null, NotificationType.INFO, true));
            bool yes = false;
            question.OnYes += () => yes = true;
            Scene.Frames(1);

            Assert.Contains("Text = \"Use the suit here?\"", Console("ls Studio/Canvas/Notifications/Container"));
            Console("click \"Studio/Canvas/Notifications/Container/NotificationTemplate(Clone)/Buttons/Yes\"");
            Assert.True(yes);
            Scene.Until(() => !question);

            var toast = NotificationManagerLeft.IL.ShowNotification(new NotificationOptions("Recorded", 0.2f));
            Scene.Until(() => !toast);
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }

        [Fact]
        public void F12HidesTheStudiosCanvas()
        {
            var studio = StudioStart.CreateScene();
            var canvas = studio.transform.Find("Canvas").GetComponent<Canvas>();
            Scene.Frames(1);

            Console("key F12");
            Assert.False(canvas.enabled);
            Console("key F12");
            Assert.True(canvas.enabled);
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }

        [Fact]
        public void TabMovesTheSelectionThroughTheLoginPanel()
        {
            var studio = StudioStart.CreateScene();
            Scene.Frames(1);

            Console("click Studio/Canvas/Header/LoginBtn");
            Scene.Frames(1);
            Assert.Equal("Username", EventSystem.current.currentSelectedGameObject.name);
            Console("key Tab");
            Assert.Equal("Password", EventSystem.current.currentSelectedGameObject.name);
            Console("key Tab");
            Assert.Equal("Login", EventSystem.current.currentSelectedGameObject.name);
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }
    
        [Fact]
        public void TheAPoseButtonCountsDownAndEndsWithNoLiveSuit()
        {
            var studio = StudioStart.CreateScene();
            if (!ActorsManager.I)
            {
                // The core's part of the start (the actors' pool), until it lands beside the panels.
                var holder = new GameObject("Actors");
                holder.SetActive(false);
                var prefab = new GameObject("Actor");
                prefab.SetActive(false);
                prefab.AddComponent<SmartsuitStudioActor>();
                holder.AddComponent<ActorsManager>().actorPrefab = prefab;
                holder.transform.SetParent(studio.transform);
                holder.SetActive(true);
            }
            Scene.Frames(1);

            Console("click Studio/Canvas/Header/BtnApose");
            Assert.True(ActorTPoser.I.countingDown);
            Assert.Equal(Vector3.zero, UnityEngine.Object.FindObjectOfType<ZeroMarker>().transform.position);
            Scene.Until(() => !ActorTPoser.I.countingDown);
            Assert.True(ActorTPoser.I.countDown <= 0);
            foreach (var marker in Resources.FindObjectsOfTypeAll<ZeroMarker>()) UnityEngine.Object.Destroy(marker.gameObject);
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }
    }
}
