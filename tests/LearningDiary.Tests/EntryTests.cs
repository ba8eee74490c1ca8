/*
 * Drives the diary's entry editor on a test device against a fresh test server, then checks the
 * rows it leaves in App.Database. The first test builds an entry offline, so it is stored under a
 * local negative id. It then saves the entry again online and expects the editor's sync to move
 * the entry and its five values to a server id. The second test edits and then deletes an entry
 * that the login sync downloaded. Devices.Synced wraps each step that starts a sync, so the
 * database is read only after that sync has stored its time.
 */
using System;
using System.Linq;
using GarraTro.RestModels;
using LearningDiary.Common;
using Xunit;
using Resource = GarraTro.RestModels.Resource;

namespace LearningDiary.Tests
{
    /// <summary>The diary list and the entry editor, driven on the device.</summary>
    public class EntryTests
    {
        /// <summary>
        /// Single throws unless exactly one value row matches, so each use also checks that the
        /// editor wrote no duplicate row for that property.
        /// </summary>
        static PropertyValue Value(int resourceId, int propertyId) =>
            App.Database.Table<PropertyValue>().Single(v => v.ResourceId == resourceId && v.PropertyId == propertyId);

        [Fact]
        public void NewEntryIsSavedWithItsValuesAndTagsThenSyncedUnderTheServerId()
        {
            using var server = new Server();
            var device = Devices.LoggedIn();
            var screen = device.Run("menu menu_add");
            Assert.Contains("[0] nameText TextView \"Audit\"", screen);
            Assert.Contains("[2] nameText TextView \"Course or event\"", screen);
            // The add menu lists the templates, and the missing fourth row means there are exactly
            // three of them.
            Assert.DoesNotContain("[3]", screen);

            Assert.Contains("== ResourceEditScreen: New Course or event", device.Run("item list 2"));
            device.Run("type resourceeditscreen_edittitle Inhaler workshop");
            device.Run("item resourceeditscreen_properties 0");
            device.Run("date 2026-12-01");
            device.Run("item resourceeditscreen_properties 1");
            device.Run("type editText 2.5");
            device.Run("tap doneText");
            device.Run("item resourceeditscreen_properties 2");
            // The label shown and the value stored differ: picking the second option here is read
            // back later as the string online.
            device.Run("item list 1");
            device.Run("item resourceeditscreen_properties 3");
            device.Run("type editText Spacers and peak flow");
            device.Run("back");
            device.Run("item resourceeditscreen_properties 4");
            // Picking the first option of this list stores 1. The second test picks the second
            // option of the same property and reads back 0.
            device.Run("item list 0");
            device.Run("tap resourceeditscreen_tags");
            device.Run("item list 1");
            device.Run("item list 2");
            screen = device.Run("tap closeText");
            Assert.Contains("[1] propertyName TextView \"Credits\" | propertyValue TextView \"2.5\"", screen);
            Assert.Contains("propertyValue TextView \"Online course\"", screen);
            Assert.Contains("resourceeditscreen_tags TextView \"Asthma, Clinical\"", screen);

            server.GoOffline();
            Assert.Contains("\"Inhaler workshop\" | description TextView \"Course or event, 1 Dec 2026\"", device.Run("menu menu_settings_done"));
            var entry = App.Database.Table<Resource>().Single(r => r.Title == "Inhaler workshop");
            // Offline, the save keeps the entry under the local id -1, and its values carry that
            // same id.
            Assert.Equal(-1, entry.ResourceId);
            Assert.Equal("10,11", entry.TagIds);
            // The chosen day is expected back with a time of day of two hours, not midnight.
            Assert.Equal(new DateTime(2026, 12, 1, 2, 0, 0), Value(-1, 201).ValueDate);
            Assert.Equal(2.5m, Value(-1, 202).ValueInt);
            Assert.Equal("online", Value(-1, 203).ValueString);
            Assert.Equal("Spacers and peak flow", Value(-1, 204).ValueString);
            Assert.Equal(1m, Value(-1, 205).ValueInt);

            // Online, the editor's own sync gives the entry its server id; the row opens it under that id.
            Environment.SetEnvironmentVariable("NETWORK_CHECK_URL", server.Url);
            device.Run("item resourceList 0");
            device.Run("type resourceeditscreen_edittitle Inhaler technique workshop");
            device.Run("menu menu_settings_done");
            device.Wait("== DrawerScreen");
            // 1000 is the id the fresh test server gives this first new entry. All five values
            // follow it, so none is left under -1.
            Assert.Equal(1000, App.Database.Table<Resource>().Single(r => r.Title == "Inhaler technique workshop").ResourceId);
            Assert.Equal(5, DatabaseRetrieval.ValuesForResource(1000).Count);
            screen = device.Run("item resourceList 0");
            Assert.Contains("resourceeditscreen_edittitle EditText \"Inhaler technique workshop\"", screen);
            Assert.Contains("\"Credits\" | propertyValue TextView \"2.5\"", screen);
            device.Run("type resourceeditscreen_edittitle Inhaler workshop");
            device.Run("menu menu_settings_done");
            device.Wait("== DrawerScreen");
            // Saving the renamed entry a second time under its server id raises its version to 2.
            Assert.Equal(2, App.Database.Find<Resource>(1000).VersionId);

            // Pulling the list starts a sync. Once that sync has stored its time, the refresh
            // indicator must be gone.
            Devices.Synced(() => device.Run("pull refresher"));
            Assert.DoesNotContain("(refreshing)", device.Screen);
        }

        [Fact]
        public void EntryIsEditedWithABackPromptThenDeleted()
        {
            using var server = new Server();
            var device = Devices.LoggedIn();
            var screen = device.Run("item resourceList 0");
            Assert.Contains("== ResourceEditScreen: Edit Course or event", screen);
            Assert.Contains("resourceeditscreen_edittitle EditText \"Teaching skills course\"", screen);
            Assert.Contains("\"Shared with appraiser\" | propertyValue TextView \"Yes\"", screen);
            Assert.Contains("[0] regionName TextView \"Details\"", screen);
            Assert.Contains("[3] regionName TextView \"Reflection\"", screen);

            device.Run("item resourceeditscreen_properties 4");
            device.Run("item list 1");
            Assert.Contains("Save your changes?", device.Run("back"));
            Devices.Synced(() => device.Run("button positive"));
            Assert.Equal(2, App.Database.Find<Resource>(101).VersionId);
            Assert.Equal(0m, Value(101, 205).ValueInt);

            device.Run("item resourceList 0");
            device.Run("tap resourceeditscreen_deletebutton");
            Devices.Synced(() => device.Run("button positive"));
            Assert.DoesNotContain("Teaching skills course", device.Wait("== DrawerScreen"));
            Assert.True(App.Database.Find<Resource>(101) is { Deleted: true, ModifiedSinceLastSync: false });
        }
    }
}
