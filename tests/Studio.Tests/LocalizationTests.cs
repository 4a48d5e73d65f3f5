/*
 * Checks how the chosen country and city set the place and the geo info derived from it. It covers
 * magnetic field and gravity from the magnetic model, and reading the cities' coordinates under a
 * comma-decimal culture. It also checks that the first-run panel's choices reach a live suit and
 * are kept across a restart. Country and city are stored as settings before the scene is created.
 * Each test leaves Denmark and København stored so the next one starts from the same city.
 */
using System;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Studio;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void ChoosingACityGivesItsMagneticFieldAndGravity()
        {
            // Stored before CreateScene, so the scene picks this city when it starts.
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_country, "Denmark");
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_city, "København");
            StudioStart.CreateScene();
            Scene.Frames(1);
            var manager = DataSourceManager.I;
            Assert.Equal("København", manager.selectedCity.name);
            // Looks up geo info at the selected city's coordinates. The same third argument is
            // used for both cities.
            var home = manager.sources.mags.GetGeoInfo(manager.selectedCity.latitude, manager.selectedCity.longitude, 2);

            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_country, "Australia");
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_city, "Sydney");
            // Changing the stored city while the scene runs updates selectedCity at once. This
            // lookup reads Sydney's coordinates without a new scene, as the latitude check below
            // shows.
            var sydney = manager.sources.mags.GetGeoInfo(manager.selectedCity.latitude, manager.selectedCity.longitude, 2);
            // Restored before the asserts, so a failing assert still leaves København stored.
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_country, "Denmark");
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_city, "København");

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

        // The cities' file writes decimals with a point, whatever the machine's locale.
        [Fact]
        public void ACommaDecimalMachineReadsTheCitysPlace()
        {
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_country, "Denmark");
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_city, "København");
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma. The culture is changed only around CreateScene
            // and restored in finally, so only the scene's city loading sees it.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { StudioStart.CreateScene(); }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
            Scene.Frames(1);
            // Exact coordinates show the file was read with a decimal point. A de-DE parse of
            // "55.6761" would treat the point as a group separator.
            Assert.Equal(55.6761f, DataSourceManager.I.selectedCity.latitude);
            Assert.Equal(12.5683f, DataSourceManager.I.selectedCity.longitude);
        }

        // The first-run panel's country and city: the city's tip, the live suit's geo info (the city's field and gravity,
        // read back from the suit), and the next start. Japan's list shows Tokyo first: it is the city set, and
        // choosing it changes nothing more.
        [Fact]
        public void CountryAndCityChosenOnTheLocalSettingsPanelMoveTheTipAndTheLiveSuitAndAreKept()
        {
            const string panel = "Studio/Canvas/FirstTimeLocalSettingsPanel/";
            GameObject studio = null;
            // Reads the tip through the studio object assigned inside StartWithSuit's callback, so
            // it works only after that call.
            Func<string> tip = () => studio.transform.Find("Canvas/FirstTimeLocalSettingsPanel/CityInfo").GetComponent<Tooltip>().tip;
            // Opens a dropdown and clicks its item by full path; the quotes keep item names with
            // spaces whole.
            void Choose(string list, string item)
            {
                PanelJobsTests.Console("click " + panel + list);
                PanelJobsTests.Console("click \"" + panel + list + "/Dropdown List/" + item + "\"");
            }
            // With the first-run flag cleared, the scene opens the first-run panel this test
            // drives.
            SolutionSettingsManager.SetBool(SolutionSettingsManager.Setting.studio_first_time_local_settings, false);
            var simulator = StudioJobsTests.StartWithSuit(() => studio = StudioStart.CreateScene());
            try
            {
                var actor = ActorsManager.I.GetLiveByName("SIM");
                // Waits until the live suit has reported its geo info before any choice is made.
                Scene.Until(() => actor.GotGeoInfo, 20);
                Choose("Country", "Item 23: Australia");
                Choose("City", "Item 1: Sydney");
                Assert.StartsWith("Location information for Sydney, Australia", tip());
                Choose("Country", "Item 21: Japan");
                Choose("City", "Item 0: Tokyo");
                Assert.StartsWith("Location information for Tokyo, Japan", tip());
                // What the suit holds, read back until the studio has set it.
                Scene.Until(() =>
                {
                    // Each poll asks the suit for its geo info again, with empty callbacks, and
                    // runs frames for the answer. It repeats until the reply carries Tokyo's
                    // coordinates.
                    actor.GetGeoInfo(info => { }, () => { });
                    Scene.Frames(20, 5);
                    return actor.geoInfo.latitude == 35.6762f && actor.geoInfo.longitude == 139.6503f;
                }, 10);
                var sent = DataSourceManager.I.sources.mags.GetGeoInfo(35.6762f, 139.6503f, 2);
                // The field and gravity held by the suit must equal those computed locally for
                // Tokyo with the same third argument.
                Assert.Equal((sent.earthMagFieldX, sent.earthMagFieldZ, sent.gravity), (actor.geoInfo.earthMagFieldX, actor.geoInfo.earthMagFieldZ, actor.geoInfo.gravity));
            }
            finally
            {
                // Killed in finally so a failing assert does not leave the suit process running.
                simulator.Kill();
                simulator.WaitForExit();
            }
            // After the restart the first-run panel shows again, with Japan and Tokyo kept.
            ProjectJobsTests.Restart(studio);
            var shown = PanelJobsTests.Console("ls " + panel);
            Assert.Contains("Country = \"Japan\"", shown);
            Assert.Contains("City = \"Tokyo\"", shown);
            // Ok dismisses the panel before the stored city is put back to København.
            PanelJobsTests.Console("click " + panel + "Ok");
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_country, "Denmark");
            SolutionSettingsManager.SetString(SolutionSettingsManager.Setting.studio_city, "København");
        }
    }
}
