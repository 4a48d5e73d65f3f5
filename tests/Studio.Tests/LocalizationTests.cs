using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Studio;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    public class LocalizationTests
    {
        // The geo data sources as the start makes them, from the files in StreamingAssets/Studio/Geo.
        static DataSourceManager Sources()
        {
            string dir = Path.Combine(Application.streamingAssetsPath, "Studio", "Geo");
            var csv = new TextAsset(File.ReadAllText(Path.Combine(dir, "cities.csv")));
            var countries = ScriptableObject.CreateInstance<StudioGeoCountriesData>(c => { c.rawDataCSV = csv; c.Init(); });
            var manager = new GameObject("Sources").AddComponent<DataSourceManager>();
            manager.sources = new DataSource
            {
                countries = countries,
                cities = ScriptableObject.CreateInstance<StudioGeoCitiesData>(c => { c.countries = countries; c.rawDataCSV = csv; c.Init(); }),
                mags = ScriptableObject.CreateInstance<StudioMagsData>(m => { m.rawData = new TextAsset(File.ReadAllText(Path.Combine(dir, "mags.txt"))); m.Init(); }),
                filters = ScriptableObject.CreateInstance<FilterData>(),
            };
            Scene.Frames(1);
            return manager;
        }

        [Fact]
        public void ChoosingACityGivesItsMagneticFieldAndGravity()
        {
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_country, "Denmark");
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_city, "København");
            var manager = Sources();
            Assert.Equal("København", manager.selectedCity.name);
            var home = manager.sources.mags.GetGeoInfo(manager.selectedCity.latitude, manager.selectedCity.longitude, 2);

            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_country, "Australia");
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_city, "Sydney");
            var sydney = manager.sources.mags.GetGeoInfo(manager.selectedCity.latitude, manager.selectedCity.longitude, 2);
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_country, "Denmark");
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_city, "København");
            UnityEngine.Object.Destroy(manager.gameObject);
            Scene.Frames(1);

            Assert.Equal(-33.8688f, sydney.latitude);
            // The field points north everywhere, down in the north and up in the south, in gauss.
            Assert.InRange(home.earthMagFieldX, 0.14f, 0.18f);
            Assert.InRange(home.earthMagFieldZ, 0.45f, 0.52f);
            Assert.InRange(sydney.earthMagFieldX, 0.2f, 0.25f);
            Assert.InRange(sydney.earthMagFieldZ, -0.42f, -0.35f);
            // In g: WGS84 gravity is less nearer the equator.
            Assert.Equal(1f, home.gravity, 3);
            Assert.Equal(0.998f, sydney.gravity, 3);
        }

        // The first-run panel's country and city: the city's tip, the live suit's geo info, and the next start.
        [Fact]
        public void CountryAndCityChosenOnTheLocalSettingsPanelMoveTheTipAndTheLiveSuitAndAreKept()
        {
            const string panel = "Studio/Canvas/FirstTimeLocalSettingsPanel/";
            int port = LiveSuitTests.FreePort(), suitPort = LiveSuitTests.FreePort(), replyPort = LiveSuitTests.FreePort();
            SolutionSettingsManager.SetBool(SolutionSettingsManager.Setting.studio_first_time_local_settings, false);
            var studio = StudioStart.CreateScene();
            var sender = studio.GetComponent<CommandSender>();
            (sender.smartsuitPort, sender.commandPort) = (suitPort, replyPort);
            Scene.Frames(1);
            SmartsuitReceiver.I.RestartListening(port, port);
            var simulator = LiveSuitTests.Simulator(port, suitPort, replyPort);
            try
            {
                Scene.Until(() => ActorsManager.I.liveActors.Exists(a => a.GotGeoInfo), 20);
                PanelJobsTests.Console("click " + panel + "Country");
                PanelJobsTests.Console("click \"" + panel + "Country/Dropdown List/Item 23: Australia\"");
                PanelJobsTests.Console("click " + panel + "City");
                PanelJobsTests.Console("click \"" + panel + "City/Dropdown List/Item 1: Sydney\"");
                Assert.StartsWith("Location information for Sydney, Australia", studio.transform.Find("Canvas/FirstTimeLocalSettingsPanel/CityInfo").GetComponent<Tooltip>().tip);
                // What the suit holds, read back once the studio has set it.
                Scene.Until(() => sender.OldSuitRequests.Any(r => r.GetCommand() == (byte)Jalvorix.Smartsuit.Commands.SmartsuitCommandMSG.GEO_INFO_COMMAND));
                var actor = ActorsManager.I.liveActors[0];
                actor.GetGeoInfo(info => { }, () => { });
                Scene.Until(() => actor.geoInfo.latitude == -33.8688f && actor.geoInfo.longitude == 151.2093f);
            }
            finally
            {
                simulator.Kill();
                simulator.WaitForExit();
            }
            ProjectJobsTests.Restart(studio);
            var shown = PanelJobsTests.Console("ls " + panel);
            Assert.Contains("Country = \"Australia\"", shown);
            Assert.Contains("City = \"Sydney\"", shown);
            PanelJobsTests.Console("click " + panel + "Ok");
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_country, "Denmark");
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_city, "København");
        }

        [Fact]
        public void LocalizationWritesTheCitysGeoInfoToTheSuit()
        {
            var manager = Sources();
            int port = LiveSuitTests.FreePort(), suitPort = LiveSuitTests.FreePort(), replyPort = LiveSuitTests.FreePort();
            var studio = LiveSuitTests.SuitLink(port, suitPort, replyPort).gameObject;
            var actor = LiveSuitTests.Rig().AddComponent<SmartsuitStudioActor>();
            var localizer = actor.gameObject.AddComponent<SmartsuitLocalization>();
            Scene.Frames(1);
            actor.Reserect();

            var simulator = LiveSuitTests.Simulator(port, suitPort, replyPort);
            try
            {
                Scene.Until(() => actor.GotGeoInfo, 10);
                Assert.Equal(0f, actor.geoInfo.latitude);
                localizer.ApplyChangesIfNeeded();
                var city = manager.selectedCity;
                Scene.Until(() => actor.geoInfo.latitude == city.latitude);
                var sent = manager.sources.mags.GetGeoInfo(city.latitude, city.longitude, 2);
                Assert.Equal(city.longitude, actor.geoInfo.longitude);
                Assert.Equal(sent.earthMagFieldX, actor.geoInfo.earthMagFieldX);
                Assert.Equal(sent.earthMagFieldZ, actor.geoInfo.earthMagFieldZ);
                Assert.Equal(sent.gravity, actor.geoInfo.gravity);
            }
            finally
            {
                simulator.Kill();
                simulator.WaitForExit();
            }
            UnityEngine.Object.Destroy(actor.gameObject);
            UnityEngine.Object.Destroy(studio);
            UnityEngine.Object.Destroy(manager.gameObject);
            Scene.Frames(1);
        }
    }
}
