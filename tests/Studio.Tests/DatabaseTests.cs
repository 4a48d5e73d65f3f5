using System;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Studio;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void DatabaseKeepsAProjectsRecordingsAndRegions()
        {
            var db = ScriptableObject.CreateInstance<SQLiteHelper>();
            db.Init("studio-" + Guid.NewGuid().ToString("N") + ".db");
            try
            {
                var solution = new Solution { path = "/projects/Dance", creationDate = new DateTime(2020, 1, 2) };
                var project = new ProjectFile { numOfRecordings = 1, exportFolder = "Export" };
                db.InsertProject(project, solution);
                Assert.Equal(project.Guid, db.ReadProjectGuid("/projects/Dance"));
                Assert.Equal(Guid.Empty, db.ReadProjectGuid("/projects/Other"));

                var hash = new byte[] { 1, 2, 3 };
                var take = new RecInfo { basename = "take1", fullpath = "/projects/Dance/take1.srec" };
                db.InsertRecording(take, solution.path, project.Guid, hash);
                Assert.Equal(take.Guid, db.ReadRecordingGuid(null, hash));
                Assert.Equal("/projects/Dance/take1.srec", Assert.Single(db.ReadRecordings(project.Guid)).fullpath);

                db.InsertRegion(new RecRegion { name = "jump", StartTime = 1f, EndTime = 2f }, take.Guid);
                var region = Assert.Single(db.ReadRegions(take.Guid));
                region.EndTime = 3f;
                Assert.Equal(1, db.UpdateRegion(region, take.Guid));
                Assert.Equal(3f, db.ReadRegion(region.Guid).EndTime);
                Assert.Equal(1, db.Delete<RegionDbType>(region.Guid));
                Assert.Null(db.ReadRegion(region.Guid));
            }
            finally
            {
                db.Close();
            }
        }
    }
}
