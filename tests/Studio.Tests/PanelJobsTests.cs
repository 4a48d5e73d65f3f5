/*
 * Builds the studio scene for each test and works its panels as a user would, through console
 * commands that click, hover, type, press keys, list and show objects by hierarchy path. The tests
 * then check the panel objects and global settings. Console captures what a command prints so ls
 * and show output can be asserted. Each test ends by destroying the studio object and running one
 * frame, because Unity destroys objects only at the end of a frame. Tests that change process-wide
 * state, such as quality settings or the hub-absent variable, put it back themselves.
 */
using System;
using System.IO;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests
{
    // The panels' jobs from the start's scene, through the console's commands.
    public class PanelJobsTests
    {
        /// <summary>
        /// Swaps Console.Out for a StringWriter while the command runs and one frame advances, then
        /// returns everything printed in that time. The finally block restores the writer even if
        /// the command throws.
        /// </summary>
        internal static string Console(string line)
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
            // OnYes is hooked before any frame runs, so the Yes click below reaches it.
            question.OnYes += () => yes = true;
            Scene.Frames(1);

            Assert.Contains("Text = \"Use the suit here?\"", Console("ls Studio/Canvas/Notifications/Container"));
            var underline = (RectTransform)question.underline.transform;
            // The underline spans the text's x offset plus its width plus 10. For text at x 20
            // that is 200 wide, the underline is 230 wide.
            Assert.Equal(question.notifText.transform.localPosition.x + question.notifText.rectTransform.rect.width + 10, underline.sizeDelta.x);
            Console("click \"Studio/Canvas/Notifications/Container/NotificationTemplate(Clone)/Buttons/Yes\"");
            Assert.True(yes);
            // A destroyed Unity object compares as false, so !question holds once the answered
            // notice is gone.
            Scene.Until(() => !question);

            var toast = NotificationManagerLeft.IL.ShowNotification(new NotificationOptions("Recorded", 0.2f));
            // The left-side toast must remove itself without any click.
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

            // F12 toggles the canvas, so a second press enables it again.
            Console("key F12");
            Assert.False(canvas.enabled);
            Console("key F12");
            Assert.True(canvas.enabled);
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }

        [Fact]
        public void TabAndShiftTabLoopTheSelectionThroughTheLoginPanelAndLoginIsGreyedWhileOpen()
        {
            var studio = StudioStart.CreateScene();
            Scene.Frames(1);

            Console("click Studio/Canvas/Header/LoginBtn");
            Scene.Frames(1);
            // Opening the login panel selects Username. Tab then moves through Username, Password
            // and Login and wraps, while Shift+Tab from Username goes back to Login.
            Assert.Equal("Username", EventSystem.current.currentSelectedGameObject.name);
            Console("key LeftShift Tab");
            Assert.Equal("Login", EventSystem.current.currentSelectedGameObject.name);
            Console("key Tab");
            Assert.Equal("Username", EventSystem.current.currentSelectedGameObject.name);
            Console("key Tab");
            Assert.Equal("Password", EventSystem.current.currentSelectedGameObject.name);
            Console("key Tab");
            Assert.Equal("Login", EventSystem.current.currentSelectedGameObject.name);
            // The login button stays non-interactable while the panel is open.
            Assert.False(studio.transform.Find("Canvas/Header/LoginBtn").GetComponent<Button>().interactable);
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }
    
        [Fact]
        public void TheAPoseButtonCountsDownAndEndsWithNoLiveSuit()
        {
            var studio = StudioStart.CreateScene();
            Scene.Frames(1);

            Console("click Studio/Canvas/Header/BtnApose");
            // With no live suit the countdown still starts, and the zero marker sits at the
            // origin.
            Assert.True(ActorTPoser.I.countingDown);
            Assert.Equal(Vector3.zero, UnityEngine.Object.FindObjectOfType<ZeroMarker>().transform.position);
            Scene.Until(() => !ActorTPoser.I.countingDown, 10);
            Assert.True(ActorTPoser.I.countDown <= 0);
            // FindObjectsOfTypeAll also returns inactive markers. All are destroyed separately so
            // none are left for the next test.
            foreach (var marker in Resources.FindObjectsOfTypeAll<ZeroMarker>()) UnityEngine.Object.Destroy(marker.gameObject);
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }

        [Fact]
        public void TheAPoseCountdownCalibratesTheLiveSuit()
        {
            // Three free UDP ports: one for the stream, one for suit commands and one for replies.
            int port = LiveSuitTests.FreePort(), suitPort = LiveSuitTests.FreePort(), replyPort = LiveSuitTests.FreePort();
            var studio = StudioStart.CreateScene();
            var sender = studio.GetComponent<Jalvorix.Smartsuit.Networking.CommandSender>();
            // The sender gets the same ports handed to the SuitSimulator process below, so its
            // commands reach that process and replies come back.
            sender.smartsuitPort = suitPort;
            sender.commandPort = replyPort;
            Scene.Frames(1);
            // The receiver listens on the stream port the process sends to.
            Jalvorix.Smartsuit.Networking.SmartsuitReceiver.I.RestartListening(port, port);
            var simulator = LiveSuitTests.Simulator(port, suitPort, replyPort);
            try
            {
                // Waits for a live actor with nonzero FPS, meaning frames are arriving, before
                // pressing A-pose.
                Scene.Until(() => ActorsManager.I.liveActors.Exists(a => a.FPS > 0), 20);
                Console("click Studio/Canvas/Header/BtnApose");
                // Passes once the sender's past requests include a calibrate command that
                // succeeded.
                Scene.Until(() => System.Linq.Enumerable.Any(sender.OldSuitRequests, r => r.GetCommand() == (byte)Jalvorix.Smartsuit.Commands.SmartsuitCommandMSG.CMD_CALIBRATE && r.Succeeded()), 20);
            }
            finally { simulator.Kill(); simulator.WaitForExit(); }
            foreach (var marker in Resources.FindObjectsOfTypeAll<ZeroMarker>()) UnityEngine.Object.Destroy(marker.gameObject);
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }

        // The first run opens the local settings panel first; it blocks other panels until it is answered.
        static void AnswerFirstRun()
        {
            Scene.Frames(2);
            // GameObject.Find returns only active objects, so Ok is clicked only when the
            // first-run panel is showing.
            if (GameObject.Find("FirstTimeLocalSettingsPanel")) Console("click Studio/Canvas/FirstTimeLocalSettingsPanel/Ok");
        }

        [Fact]
        public void TheMenuButtonOpensQualitySettingsWhoseChangesApplyAndEscCloses()
        {
            var studio = StudioStart.CreateScene();
            AnswerFirstRun();
            const string panel = "Studio/Canvas/QualitySettingsPanel";
            float distance = QualitySettings.shadowDistance;
            var shadows = QualitySettings.shadows;

            Console("click Studio/Canvas/Header/QualityBtn");
            // The field shows the current shadow distance as the float's default string form.
            Assert.Contains("ShadowDistance = \"" + distance + "\"", Console("ls " + panel));
            Console("type " + panel + "/ShadowDistance 40");
            Console("click " + panel + "/Shadows/Previous");
            Assert.Equal(40f, QualitySettings.shadowDistance);
            // Previous steps the shadow setting down one value, and reopening the panel shows
            // "Hard only".
            Assert.Equal(shadows - 1, QualitySettings.shadows);
            Console("key Escape");
            Assert.False(studio.transform.Find("Canvas/QualitySettingsPanel").gameObject.activeSelf);

            Console("click Studio/Canvas/Header/QualityBtn");
            Assert.Contains("Label = \"Hard only\"", Console("ls " + panel + "/Shadows"));
            // Quality settings are global and outlive the scene, so they are restored by hand.
            QualitySettings.shadowDistance = distance;
            QualitySettings.shadows = shadows;
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }

        [Fact]
        public void TheTutorialStepsThroughItsTargetsAndCloses()
        {
            var studio = StudioStart.CreateScene();
            var tutorial = studio.transform.Find("Canvas/TutorialPanel");
            var mask = studio.transform.Find("Canvas/TutorialMask");
            AnswerFirstRun();

            Console("click Studio/Canvas/Header/TutorialBtn");
            Assert.Equal("Welcome", tutorial.Find("Title").GetComponent<Text>().text);
            Console("click Studio/Canvas/TutorialPanel/Next");
            Assert.Equal("Calibrate", tutorial.Find("Title").GetComponent<Text>().text);
            Assert.Contains("Stand in an A-pose", Console("ls Studio/Canvas/TutorialPanel/Panels/1-Calibrate"));
            // On the Calibrate step the mask sits at the origin. Closing the tutorial moves it to
            // x -100000.
            Assert.Equal(Vector3.zero, mask.position);
            Console("click Studio/Canvas/TutorialPanel/Previous");
            Console("click Studio/Canvas/TutorialPanel/Previous");
            // Going back twice from Calibrate passes Welcome and lands on Log in.
            Assert.Equal("Log in", tutorial.Find("Title").GetComponent<Text>().text);

            Console("click Studio/Canvas/TutorialPanel/Close");
            Assert.False(tutorial.gameObject.activeSelf);
            Assert.Equal(-100000f, mask.position.x);
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }

        [Fact]
        public void HoveringAButtonShowsItsTipAndLeavingHidesIt()
        {
            var studio = StudioStart.CreateScene();
            var tip = studio.transform.Find("Canvas/SingleTip");
            Scene.Frames(1);

            Console("hover Studio/Canvas/Header/BtnApose");
            // The tip counts as shown once it is active and has moved from its parking x below
            // -10000.
            Scene.Until(() => tip.gameObject.activeSelf && tip.position.x > -10000);
            Assert.Contains("Text = \"A-pose calibration\"", Console("ls Studio/Canvas/SingleTip"));
            // hover with no path leaves the button, which must hide the tip.
            Console("hover");
            Assert.False(tip.gameObject.activeSelf);
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }

        [Fact]
        public void TheLogoShowsTheVersionPanelAndCloseHidesIt()
        {
            var studio = StudioStart.CreateScene();
            AnswerFirstRun();

            Console("click Studio/Canvas/Header/Logo");
            // The version text is built from SmartsuitStudioVersion.Version.
            Assert.Contains("Version = \"Version " + Jalvorix.Studio.SmartsuitStudioVersion.Version + "\"", Console("ls Studio/Canvas/StudioVersionPanel"));
            Console("click Studio/Canvas/StudioVersionPanel/Close");
            Assert.False(studio.transform.Find("Canvas/StudioVersionPanel").gameObject.activeSelf);
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }

        [System.Runtime.InteropServices.DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        [System.Runtime.InteropServices.DllImport("libc")] static extern int unsetenv(string name);
        const string Usb = "Studio/Canvas/UsbInterfacePanel/";

        [Fact]
        public void TheHubPanelNotesNoHubWritesOnlyAfterAReadAndItsIpFieldTakesAnAddress()
        {
            // Set before the start so the panel opens with no hub. The finally block clears it
            // even on failure.
            setenv("TELRIDEX_HUB_ABSENT", "1", 1);
            try
            {
                var studio = ProjectJobsTests.Start();
                Console("click Studio/Canvas/Header/CommandsBtn");
                Console("click Studio/Canvas/Header/Commands/HubConfiguration");
                // show prints NoHub with its position while it is active, and "(inactive)" once a
                // hub is listed.
                Assert.Contains("NoHub: position", Console("show " + Usb + "NoHub"));
                var write = studio.transform.Find("Canvas/UsbInterfacePanel/Write").GetComponent<Button>();
                // Write stays disabled until a read has finished.
                Assert.False(write.interactable);

                unsetenv("TELRIDEX_HUB_ABSENT");
                Scene.Until(() => Jalvorix.Smartsuit.Usb.HubInterface.I.coms.Count == 1);
                Scene.Frames(1);
                Assert.Contains("NoHub (inactive)", Console("show " + Usb + "NoHub"));
                Console("click " + Usb + "Connect");
                Scene.Until(() => write.interactable);
                Console("type " + Usb + "ServerIP 10,0.0.x5");
                Assert.Equal("10.0.0.5", StudioStart.networkConfig.Value.serverIp.Value);
                UnityEngine.Object.Destroy(studio);
                Scene.Frames(1);
            }
            finally { unsetenv("TELRIDEX_HUB_ABSENT"); }
        }

        [Fact]
        public void HoveringACommandBrightensItAndTheLogoFadesInItsHighlight()
        {
            var studio = StudioStart.CreateScene();
            Scene.Frames(1);
            var label = studio.transform.Find("Canvas/Header/Commands/HubConfiguration/Label").GetComponent<Text>();
            var highlight = studio.transform.Find("Canvas/Header/Logo/Highlight").GetComponent<Image>();

            Console("click Studio/Canvas/Header/CommandsBtn");
            Console("hover Studio/Canvas/Header/Commands/HubConfiguration");
            // A hovered command shows full alpha, and it returns to 150/255 when the pointer moves
            // to the logo.
            Assert.Equal(1f, label.color.a);
            Console("hover Studio/Canvas/Header/Logo");
            Assert.Equal(150 / 255f, label.color.a);
            // The logo's highlight fades above 0.5 alpha while hovered and below 0.1 after the
            // pointer leaves.
            Scene.Until(() => highlight.color.a > 0.5f);
            Console("hover");
            Scene.Until(() => highlight.color.a < 0.1f);
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }
    }
}
