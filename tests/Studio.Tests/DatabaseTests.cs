/*
 * Drives the studio from its start screen into the demo project, then checks each read, insert,
 * update and delete call of the project database against the project file and the take on disk.
 */
using System;
using System.IO;
using System.Linq;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Studio;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    public class DatabaseTests
    {
        // The demo project opened from the start's dashboard for the first time is read into projects.db: its take
        // named by its file, with its SHA1; the database then keeps the take's regions.
        [Fact]
        public void OpeningAProjectFillsTheDatabaseWithItsTakesNamedByTheirFiles()
        {
            ProjectJobsTests.Start();
            ProjectJobsTests.Console("click Studio/Canvas/Projects/Recent/List/ProjectRow(Clone)[0]/Open");
            Scene.Frames(2);

            string demo = ProjectJobsTests.Demo(), file = ProjectJobsTests.Demo("scene-1", "demo-take.srec");
            // FindObjectsOfTypeAll also returns inactive objects; the last one found is the
            // instance queried here.
            var db = Resources.FindObjectsOfTypeAll<SQLiteHelper>().Last();
            var guid = db.ReadProjectGuid(demo);
            Assert.Equal(StudioStart.currentProjectFile.Value.Guid, guid);
            // A path the database has never seen reads back as Guid.Empty.
            Assert.Equal(Guid.Empty, db.ReadProjectGuid(demo + "-other"));
            var take = Assert.Single(db.ReadRecordings(guid, demo));
            Assert.Equal(("demo-take", file), (take.basename, take.fullpath));
            // The stored hash must match, byte for byte, a fresh SHA1 of the take's file as it is
            // now.
            Assert.Equal(System.Security.Cryptography.SHA1.HashData(File.ReadAllBytes(file)), db.ReadRecordingHash(take.Guid));

            db.InsertRegion(new RecRegion { name = "jump", StartTime = 1f, EndTime = 2f }, take.Guid);
            var region = Assert.Single(db.ReadRegions(take.Guid));
            region.EndTime = 3f;
            // Update and Delete each report 1 here, the one region row they touched.
            Assert.Equal(1, db.UpdateRegion(region, take.Guid));
            Assert.Equal(3f, db.ReadRegion(region.Guid).EndTime);
            Assert.Equal(1, db.Delete<RegionDbType>(region.Guid));
            // Once the row is deleted, ReadRegion returns null.
            Assert.Null(db.ReadRegion(region.Guid));
        }
    }
}
