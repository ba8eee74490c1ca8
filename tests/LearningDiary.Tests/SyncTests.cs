/*
 * Runs the Synchronizer on its own, with no screens, against a fresh database from
 * Folders.NewDatabase and a new test server. LogIn writes the settings row that a sync reads for
 * its user and key. Sync starts one sync and blocks until it has both reported a result and ended
 * its thread. The tests check what a first download stores and how local ids of tags, entries and
 * values are replaced by server ids. They also check what happens to an entry the server lacks,
 * the results reported on failure, the profession update and the seed download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using GarraTro.RestModels;
using LearningDiary.Common;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace LearningDiary.Tests
{
    public class SyncTests
    {
        /// <summary>
        /// The test server accepts the default key. FailuresAreReported passes a different one to
        /// get a failed sync.
        /// </summary>
        static void LogIn(string apiKey = "key-alice")
        {
            new Settings { LoggedIn = true, UserId = 1, ApiKey = apiKey, Email = "alice@example.com" }.Save();
        }

        /// <summary>
        /// The handler is attached before the sync starts, so a fast result is not missed, and
        /// TrySetResult ignores any later report. Waiting for SyncInProgress to clear as well means
        /// the sync thread is not still writing to the shared static database when the next test
        /// begins.
        /// </summary>
        static Synchronizer.SyncResult Sync()
        {
            var sync = new Synchronizer();
            var done = new TaskCompletionSource<Synchronizer.SyncResult>();
            sync.SyncComplete += r => done.TrySetResult(r);
            sync.SyncEverything();
            Assert.True(done.Task.Wait(30000), "sync did not report");
            Assert.True(SpinWait.SpinUntil(() => !sync.SyncInProgress, 30000), "sync thread did not end");
            return done.Task.Result;
        }

        static int Count(string sql)
        {
            return App.Database.ExecuteScalar<int>(sql);
        }

        [Fact]
        public void FirstSyncStoresEverythingFromTheServer()
        {
            using var server = new Server();
            Folders.NewDatabase();
            LogIn();

            Assert.Equal(Synchronizer.SyncResult.Success, Sync());

            Assert.Equal(3, Count("SELECT COUNT(*) FROM Template"));
            Assert.Equal(12, Count("SELECT COUNT(*) FROM Property"));
            Assert.Equal(5, Count("SELECT COUNT(*) FROM PropertyRegion"));
            Assert.Equal(4, Count("SELECT COUNT(*) FROM Profession"));
            // Tag 11 must keep its parent 10, and entry 100 its tag list, just as the server sent
            // them.
            Assert.Equal(10, DatabaseRetrieval.GetTag(11).ParentId);
            Assert.Equal(3, Count("SELECT COUNT(*) FROM Tag"));
            Assert.Equal("10,11", DatabaseRetrieval.GetResource(100).TagIds);
            Assert.Equal(2, Count("SELECT COUNT(*) FROM Resource"));
            Assert.Equal(3, DatabaseRetrieval.ValuesForResource(100).Count);
            Assert.Equal(5, DatabaseRetrieval.ValuesForResource(101).Count);
            Assert.Equal("Reviewed inhaler technique.",
                DatabaseRetrieval.ValuesForResource(100).Single(v => v.PropertyId == 103).ValueString);
            Assert.Equal("2026/27", DatabaseRetrieval.GetAppraisal(1).AppraisalYear);
            var settings = new Settings().Load();
            Assert.Equal(2, settings.ProfessionId);
            Assert.Equal(1, settings.CurrentAppraisalId);
            // LastSyncServer must lie within a day of the current UTC time, a wide window that
            // only shows a server time was stored.
            Assert.True(Math.Abs((settings.LastSyncServer - DateTime.UtcNow).TotalHours) < 24,
                "LastSyncServer " + settings.LastSyncServer);
        }

        [Fact]
        public void LocalTagsAndEntryGetServerIds()
        {
            using var server = new Server();
            Folders.NewDatabase();
            LogIn();
            // Each NextLocalId call gives a new local id, and the checks below expect no negative
            // id to survive the sync.
            var role = new Tag { TagId = Helpers.NextLocalId<Tag>(), Title = "Research", IsParent = true };
            role.SaveToDatabase();
            // The child points at the role's local id, and the entry's TagIds lists both local
            // ids. The sync must therefore rewrite each of these references when the ids change.
            var child = new Tag { TagId = Helpers.NextLocalId<Tag>(), Title = "Trials", ParentId = role.TagId };
            child.SaveToDatabase();
            var id = Helpers.NextLocalId<Resource>();
            new Resource(1) { ResourceId = id, Title = "Trial design", AppraisalId = 1, TagIds = role.TagId + "," + child.TagId }
                .SaveToDatabase(new List<PropertyValue>
                {
                    new PropertyValue { ResourceId = id, PropertyId = 102, ValueInt = 2.5m },
                    new PropertyValue { ResourceId = id, PropertyId = 103, ValueString = "Read protocol." }
                });

            Assert.Equal(Synchronizer.SyncResult.Success, Sync());

            var serverRole = App.Database.Table<Tag>().Single(t => t.Title == "Research");
            var serverChild = App.Database.Table<Tag>().Single(t => t.Title == "Trials");
            var entry = App.Database.Table<Resource>().Single(r => r.Title == "Trial design");
            // Ids of 1000 and up are the ones the test server gives new rows.
            Assert.True(serverRole.TagId >= 1000 && serverChild.TagId >= 1000 && entry.ResourceId >= 1000);
            Assert.Equal(serverRole.TagId, serverChild.ParentId);
            Assert.Equal(new[] { serverRole.TagId, serverChild.TagId }, entry.TagIdsArray.OrderBy(t => t));
            var values = DatabaseRetrieval.ValuesForResource(entry.ResourceId);
            Assert.Equal(2.5m, values.Single(v => v.PropertyId == 102).ValueInt);
            Assert.Equal("Read protocol.", values.Single(v => v.PropertyId == 103).ValueString);
            // After the upload, no row is left marked modified or under a local id, and no value
            // still points at an old entry id.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM Tag WHERE ModifiedSinceLastSync=1 OR TagId<0"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM Resource WHERE ModifiedSinceLastSync=1 OR ResourceId<0"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM PropertyValue WHERE ResourceId<0"));
        }

        [Fact]
        public void EntryUnknownToServerIsMarkedDeleted()
        {
            using var server = new Server();
            Folders.NewDatabase();
            LogIn();
            // Id 555 is positive, so the entry looks like a server row, but the test server has no
            // such entry.
            new Resource(1) { ResourceId = 555, Title = "Lost", TagIds = "" }.SaveToDatabase(new List<PropertyValue>());

            Assert.Equal(Synchronizer.SyncResult.Success, Sync());

            var lost = DatabaseRetrieval.GetResource(555);
            // The sync flags the entry deleted rather than removing it, and it clears the modified
            // flag.
            Assert.True(lost.Deleted);
            Assert.False(lost.ModifiedSinceLastSync);
        }

        [Fact]
        public void FailuresAreReported()
        {
            using var server = new Server();
            Folders.NewDatabase();
            LogIn("wrong-key");
            var before = new Settings().Load().LastSyncServer;

            Assert.Equal(Synchronizer.SyncResult.TriedAndFailed, Sync());
            Assert.Equal(before, new Settings().Load().LastSyncServer);

            server.GoOffline();
            Assert.Equal(Synchronizer.SyncResult.NoConnection, Sync());

            // Saving default settings logs the user out. The server is still offline at this
            // point, so NotAuthorized wins over the missing connection.
            new Settings().Save();
            Assert.Equal(Synchronizer.SyncResult.NotAuthorized, Sync());
        }

        [Fact]
        public void UpdateProfessionChangesItOnTheServer()
        {
            using var server = new Server();
            using var http = new HttpClient();
            // The header carries the user id and the key joined by a colon, in Base64, which is
            // the Basic scheme's form.
            http.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("1:key-alice")));
            int ServerProfession()
            {
                // Asks for changes since the largest possible time and reads only the ProfessionId
                // in the User block.
                var json = http.GetStringAsync(server.Url + "learningdiary?since=" + DateTime.MaxValue.Ticks).Result;
                return JsonDocument.Parse(json).RootElement.GetProperty("User").GetProperty("ProfessionId").GetInt32();
            }
            Assert.Equal(2, ServerProfession());

            // The server is polled for up to thirty seconds, since the update may arrive after
            // this call returns.
            new Synchronizer().UpdateProfession(new Settings { UserId = 1, ApiKey = "key-alice", ProfessionId = 4 });

            Assert.True(SpinWait.SpinUntil(() => ServerProfession() == 4, 30000), "profession not updated");
        }

        [Fact]
        public void SeedDataIsWrittenToSeedDb()
        {
            using var server = new Server();
            // NewFiles makes the files folder the personal folder, which is where the seed
            // download writes Seed.db.
            var path = Path.Combine(Folders.NewFiles(), "Seed.db");

            Seed.GetSeedDataFromServer();

            var counts = Tuple.Create(0, 0);
            // The file may not exist yet, or may be part-written and throw an SQLiteException.
            // Both count as not ready, and the last counts read go into the failure message.
            var done = SpinWait.SpinUntil(() =>
            {
                Thread.Sleep(100);
                if (!File.Exists(path))
                {
                    return false;
                }
                try
                {
                    using var conn = new SQLite.SQLiteConnection(path);
                    counts = Tuple.Create(conn.Table<Template>().Count(), conn.Table<Profession>().Count());
                }
                catch (SQLite.SQLiteException)
                {
                    return false;
                }
                return counts.Item1 == 3 && counts.Item2 == 4;
            }, 30000);
            Assert.True(done, "Seed.db has " + counts.Item1 + " templates, " + counts.Item2 + " professions");

            // An OK answer without the lists fails on the download's thread, which logs it and ends.
            var emptyServer = WebApplication.Create();
            // Port 0 lets the system pick a free port, and the address it got is read back from
            // Urls after the start.
            emptyServer.Urls.Add("http://127.0.0.1:0");
            emptyServer.MapGet("/templates", () => Results.Content("{}", "application/json"));
            emptyServer.StartAsync().Wait();
            Environment.SetEnvironmentVariable("DIARY_API_URL", emptyServer.Urls.First() + "/");
            var console = Console.Out;
            var log = new StringWriter();
            // Console output is captured so the test can wait for the download thread's log line.
            // The finally block restores it and stops the extra server even if the wait times out.
            Console.SetOut(log);
            try
            {
                Seed.GetSeedDataFromServer();
                Devices.Until(() => log.ToString().Length > 0);
            }
            finally
            {
                Console.SetOut(console);
                emptyServer.StopAsync().Wait();
            }
        }
    }
}
