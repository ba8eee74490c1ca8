/*
 * Drives whole screens on a test device, each test against a new test server: the first start,
 * login, profession choice, the drawer and tabs, tag editing, analysis and settings. Each test
 * reads the rendered screen text that Device.Run and Device.Wait return, then checks what was
 * stored through App.Database and Settings.Load. Steps that reach the server in the background are
 * waited on with Device.Wait, Devices.Synced or Devices.Until rather than read at once.
 * WithoutAccount gives a device that skipped login and chose a profession, so it lands on the
 * drawer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using DeviceStub;
using GarraTro.RestModels;
using LearningDiary.Common;
using Xunit;

namespace LearningDiary.Tests
{
    /// <summary>The screens as a user drives them on the device, against the service stand-in.</summary>
    public class ScreenTests
    {
        /// <summary>
        /// Skipping the welcome opens the profession list, and picking its second row ends the
        /// first run and shows the drawer.
        /// </summary>
        static Device WithoutAccount()
        {
            var device = Devices.NewDevice();
            device.Run("tap buttonWelcomeSkip");
            device.Run("item list 1");
            return device;
        }

        [Fact]
        public void FirstStartShowsWelcomeWithTheSeedCopied()
        {
            using var server = new Server();
            var screen = Devices.NewDevice().Screen;

            Assert.Contains("== WelcomeScreen", screen);
            Assert.Contains("buttonWelcomeSkip Button \"Continue without an account\"", screen);
            // The copied seed holds three templates and four professions, while FirstRun stays
            // true until the welcome is left.
            Assert.Equal(3, App.Database.Table<Template>().Count());
            Assert.Equal(4, App.Database.Table<Profession>().Count());
            Assert.True(new Settings().Load().FirstRun);
        }

        [Fact]
        public void LoggingInSavesTheUserAndSyncsIntoTheDrawer()
        {
            using var server = new Server();
            var screen = Devices.LoggedIn().Screen;

            Assert.Contains("\"Asthma clinic review\"", screen);
            var settings = new Settings().Load();
            Assert.True(settings.LoggedIn);
            // The login itself writes the settings row, with the user's id and name from the
            // server's reply, and it clears FirstRun.
            Assert.Equal(1, settings.UserId);
            Assert.Equal("Alice Jones", settings.Name);
            Assert.False(settings.FirstRun);
        }

        [Fact]
        public void LoginProblemsGiveTheirMessages()
        {
            using var server = new Server();
            var device = Devices.NewDevice();
            device.Run("tap buttonWelcomeLogin");
            device.Run("type inputEmail alice@example.com");
            // With the password empty, the login is refused with a toast rather than a dialog.
            Assert.Contains("toast: Please fill in your email and password", device.Run("tap buttonLogin"));

            device.Run("type inputPass wrong");
            // The keyboard's action key on the password field submits the form, just as the login
            // button does.
            device.Run("ime inputPass");
            device.Wait("that password is incorrect");
            device.Run("button neutral");
            device.Run("type inputEmail nobody@example.com");
            device.Run("tap buttonLogin");
            device.Wait("Your email address wasn't found");
            device.Run("button neutral");

            device.Run("type inputEmail alice@example.com");
            // Four more failed attempts follow for the same account. After them, even the right
            // password gets the lock message.
            for (int i = 0; i < 4; i++)
            {
                device.Run("tap buttonLogin");
                device.Wait("dialog:");
                device.Run("button neutral");
            }
            device.Run("type inputPass password1");
            device.Run("tap buttonLogin");
            device.Wait("\"Account locked\"");
            device.Run("button neutral");

            // Pointing the API at a path the test server does not serve turns the login reply into
            // one shown as a server error.
            Environment.SetEnvironmentVariable("DIARY_API_URL", server.Url + "missing/");
            device.Run("tap buttonLogin");
            device.Wait("\"Server error\"");
            device.Run("button neutral");
            server.GoOffline();
            // Offline, the message comes back at once from Run, with no wait.
            Assert.Contains("\"No network connection\"", device.Run("tap buttonLogin"));
            Assert.False(new Settings().Load().LoggedIn);
        }

        [Fact]
        public void SyncingThatFailsSaysSoAndGoesBack()
        {
            using var server = new Server();
            var device = Devices.NewDevice();
            // Starting the sync screen with nobody logged in makes the sync fail, and dismissing
            // its dialog returns to the welcome.
            Assert.Contains("\"It wasn't possible to sync\"", device.Run("start SyncingScreen"));
            Assert.Contains("== WelcomeScreen", device.Run("button neutral"));
        }

        [Fact]
        public void GoingOnWithoutAnAccountPassesThroughProfessionChoiceToTheDrawer()
        {
            using var server = new Server();
            // Both devices share one folder, so the second start reads the state the first left
            // behind and goes straight to the drawer.
            var folder = Directory.CreateTempSubdirectory("device-").FullName;
            var device = new Device(folder);
            Assert.Contains("== SelectProfessionScreen", device.Run("tap buttonWelcomeSkip"));
            Assert.Contains("== DrawerScreen: Learning Diary", device.Run("item list 1"));
            Assert.False(new Settings().Load().FirstRun);

            Assert.Contains("== DrawerScreen", new Device(folder).Screen);
        }

        [Fact]
        public void ProfessionsAreSortedWithOtherLastAndTheChoiceIsSavedAndSent()
        {
            using var server = new Server();
            var device = Devices.LoggedIn();
            device.Run("home");
            device.Run("item leftDrawer 3");
            var screen = device.Run("tap button_reselectroles");

            // The trailing newline shows that the first row has no bold flag, while the second row
            // has one. Other sits last, after names that are sorted.
            Assert.Contains("[0] textview TextView \"Dentist\"\n", screen);
            Assert.Contains("[1] textview TextView \"GP\" bold", screen);
            Assert.Contains("[3] textview TextView \"Other\"", screen);
            device.Run("item list 0");
            // Picking the first row saves profession 4 on the device at once.
            Assert.Equal(4, new Settings().Load().ProfessionId);
            using var http = new HttpClient();
            // The change reaches the server in the background, so its authenticate reply is polled
            // for up to thirty seconds until it reports the new profession.
            Devices.Until(() => http.PostAsync(server.Url + "authenticate", new FormUrlEncodedContent(new Dictionary<string, string> { ["email"] = "alice@example.com", ["password"] = "password1" }))
                .Result.Content.ReadAsStringAsync().Result.Contains("\"ProfessionId\":4"));
        }

        [Fact]
        public void DrawerHomeToggleSwitchesSectionsAndMarksTheChosenOne()
        {
            using var server = new Server();
            var device = WithoutAccount();
            // The drawer starts closed. Home opens it with an asterisk on the current section,
            // picking from the drawer switches section and closes it, and a second home closes it
            // again.
            Assert.DoesNotContain("leftDrawer", device.Screen);

            Assert.Contains("[0]* text1 TextView \"Learning Diary\"", device.Run("home"));
            var screen = device.Run("item leftDrawer 2");
            Assert.Contains("== DrawerScreen: Analysis", screen);
            Assert.DoesNotContain("leftDrawer", screen);
            Assert.Contains("[2]* text1 TextView \"Analysis\"", device.Run("home"));
            Assert.DoesNotContain("leftDrawer", device.Run("home"));
        }

        [Fact]
        public void RolesAndTagsAreAddedRenamedAndDeleted()
        {
            using var server = new Server();
            var device = Devices.LoggedIn();
            device.Run("home");
            device.Run("item leftDrawer 1");
            device.Run("menu menu_add");
            Assert.Contains("== TagEditScreen: New role", device.Run("tap role"));
            device.Run("type tageditscreen_editname Nursing");
            // Roles are shown bold, and once saved and synced the new role is the fourth row.
            Devices.Synced(() => Assert.Contains("[3] nameText TextView \"Nursing\" bold", device.Run("menu menu_settings_done")));

            device.Run("menu menu_add");
            device.Run("tap tag");
            device.Run("type tageditscreen_editname Wounds");
            // Spinner index 2 is the new role, which becomes the tag's parent.
            Assert.Contains("tageditscreen_roleselect Spinner \"Nursing\"", device.Run("select tageditscreen_roleselect 2"));
            Assert.Contains("Save your changes?", device.Run("back"));
            // Going back with unsaved changes asks whether to save, and the tag is then listed
            // indented under its role.
            Devices.Synced(() => Assert.Contains("[4] nameText TextView \"  Wounds\"", device.Run("button positive")));
            var role = App.Database.Table<Tag>().Single(t => t.Title == "Nursing");
            // The sync gives the role server id 1000 and rewrites the tag's parent from the role's
            // local id to that id.
            Assert.Equal(1000, role.TagId);
            Assert.Equal(role.TagId, App.Database.Table<Tag>().Single(t => t.Title == "Wounds").ParentId);

            // The row opens the tag under the id that the sync gave it after the list was shown.
            var screen = device.Run("item tagList 4");
            Assert.Contains("tageditscreen_editname EditText \"Wounds\"", screen);
            device.Run("type tageditscreen_editname Wound care");
            device.Run("back");
            Devices.Synced(() => Assert.Contains("\"  Wound care\"", device.Run("button positive")));
            // Renaming keeps the server id 1001 that the earlier sync gave the tag.
            Assert.Equal(1001, App.Database.Table<Tag>().Single(t => t.Title == "Wound care").TagId);

            device.Run("item tagList 4");
            // With nothing changed, back leaves the editor without the save prompt.
            Assert.Contains("== DrawerScreen", device.Run("back"));
            device.Run("item tagList 4");
            device.Run("tap tageditscreen_deletebutton");
            Devices.Synced(() => Assert.DoesNotContain("Wound", device.Run("button positive")));
            // Deleting only flags the row, which stays in the table.
            Assert.True(App.Database.Find<Tag>(1001).Deleted);
        }

        [Fact]
        public void AnalysisTotalsByTemplateAndByTagAndTheEmptyDiary()
        {
            using var server = new Server();
            var device = WithoutAccount();
            device.Run("home");
            var screen = device.Run("item leftDrawer 2");
            // An empty diary shows zero entries and no template section.
            Assert.Contains("text_totalentries TextView \"0\"", screen);
            Assert.DoesNotContain("text_templatesheading", screen);

            device = Devices.LoggedIn();
            device.Run("home");
            screen = device.Run("item leftDrawer 2");
            // The logged-in diary has two downloaded entries. The totals add up their credits, and
            // each template and tag shows its credits with the entry count in brackets. A tag with
            // no entries shows zero, and entries without a tag get their own row.
            Assert.Contains("text_totalentries TextView \"2\"", screen);
            Assert.Contains("text_totalcredits TextView \"3.5\"", screen);
            Assert.Contains("\"Course or event\"\n        text_analysisdatavalue TextView \"2 credits (1)\"", screen);
            Assert.Contains("\"Clinical\"\n        text_analysisdatavalue TextView \"1.5 credits (1)\"", screen);
            Assert.Contains("\"Teaching\"\n        text_analysisdatavalue TextView \"0 credits (0)\"\n" +
                "        text_analysisdatatitle TextView \"No tag or role\"\n        text_analysisdatavalue TextView \"2 credits (1)\"", screen);
        }

        [Fact]
        public void SettingsShowTheUserAndTheVersionAndLogOutWipesTheEntries()
        {
            using var server = new Server();
            var device = Devices.LoggedIn();
            device.Run("home");
            var screen = device.Run("item leftDrawer 3");
            Assert.Contains("\"Alice Jones\\nalice@example.com\"", screen);
            Assert.Contains("button_accountsettings Button \"Log out\"", screen);
            // A long tap on the settings icon shows the version dialog, which the positive button
            // then closes.
            Assert.Contains("You are running version 1.0 (build 1)", device.Run("longtap image_settingsiconview"));
            device.Run("button positive");

            device.Run("tap button_accountsettings");
            // Confirming the logout returns to the welcome, empties the entries table and clears
            // the logged-in flag.
            Assert.Contains("== WelcomeScreen", device.Run("button positive"));
            Assert.Empty(App.Database.Table<GarraTro.RestModels.Resource>());
            Assert.False(new Settings().Load().LoggedIn);
        }

        [Fact]
        public void TabsShowTheirSections()
        {
            using var server = new Server();
            var device = WithoutAccount();
            var screen = device.Run("start TabsScreen");
            // The asterisk marks the selected tab, and each tab shows its own section's view.
            Assert.Contains("tabs: *Entries | Tags & Roles | Analysis | Settings", screen);
            Assert.Contains("resourceList ListView", screen);
            Assert.Contains("tagList ListView", device.Run("tab 1"));
            Assert.Contains("text_totalentries", device.Run("tab 2"));
            Assert.Contains("\"You are not logged in.\"", device.Run("tab 3"));
        }
    }
}
