using System;
using System.IO;
using System.Linq;
using Jalvorix.Smartsuit.Commands;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    // The actor's tools from the start's scene with the suit stand-in streaming, through the console.
    public class ActorPanelsTests
    {
        const string Card = "Studio/Canvas/Diagnostics/DiagnosticsCard(Clone)";

        static string Console(string line)
        {
            var output = new StringWriter();
            var console = System.Console.Out;
            System.Console.SetOut(output);
            try { EngineLoop.Command(line); Scene.Frames(1); }
            finally { System.Console.SetOut(console); }
            return output.ToString();
        }

        // The start's scene with the suit stand-in streaming to it; the job runs once the live actor has frames.
        static void WithSuit(Action<CommandSender> job, params string[] suitArgs)
        {
            int port = LiveSuitTests.FreePort(), suitPort = LiveSuitTests.FreePort(), replyPort = LiveSuitTests.FreePort();
            var studio = StudioStart.CreateScene();
            var sender = studio.GetComponent<CommandSender>();
            sender.smartsuitPort = suitPort;
            sender.commandPort = replyPort;
            Scene.Frames(1);
            SmartsuitReceiver.I.RestartListening(port, port);
            var simulator = LiveSuitTests.Simulator(port, suitPort, replyPort, suitArgs);
            try
            {
                Scene.Until(() => ActorsManager.I.liveActors.Exists(a => a.FPS > 0 && a.FirmwareVersion == "1.2.3"), 10);
                job(sender);
            }
            finally { simulator.Kill(); simulator.WaitForExit(); }
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
        }

        static bool Acknowledged(CommandSender sender, SmartsuitCommandMSG command)
        {
            return sender.OldSuitRequests.Any(r => r.GetCommand() == (byte)command && r.Succeeded());
        }

        [Fact]
        public void TheLiveActorsCardShowsItsSensorsAndCommandsTheSuit()
        {
            WithSuit(sender =>
            {
                Scene.Frames(3, 10);
                string card = Console("ls " + Card);
                Assert.Contains("Name = \"SIM\"", card);
                Assert.Matches("FPS = \"[1-9][0-9]+\"", card);
                var panel = DiagnosticsPanel.GetLivePanel(ActorsManager.I.GetLiveByName("SIM"));
                Assert.Equal(panel.SensorColorActive, panel.sensorIcons.Single(i => i.sensor == "UpperArmLeft").icon.color);
                Assert.Equal(panel.SensorColorOff, panel.sensorIcons.Single(i => i.sensor == "ToesLeft").icon.color);

                Console("click " + Card + "/Restart");
                Scene.Until(() => Acknowledged(sender, SmartsuitCommandMSG.CMD_RESTART));
                Console("click " + Card + "/Broadcast");
                Scene.Until(() => Console("show " + Card + "/Broadcast").Contains("tip=\"Unicast"));
                Console("click " + Card + "/Raw");
                Scene.Until(() => !ActorsManager.I.GetLiveByName("SIM").CurrentState.isUsingFuseData);
                Console("click " + Card + "/Focus");
                Assert.Equal(ActorsManager.I.GetLiveByName("SIM"), JalvorixEditor.CameraNavigation.I.focusedActor);
                Console("click " + Card + "/Unfocus");
                Assert.Null(JalvorixEditor.CameraNavigation.I.focusedActor);
            });
        }
    }
}
