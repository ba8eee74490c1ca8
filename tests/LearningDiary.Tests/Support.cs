using System;
using System.Linq;
using System.Threading;
using DeviceStub;
using Xunit;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DiaryServerStub;
using LearningDiary.Common;
using Microsoft.AspNetCore.Builder;

// App.Database is static: tests that use it run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LearningDiary.Tests
{
    /// <summary>The diary service stand-in with fresh data on a free loopback port; the app is pointed at it.</summary>
    public sealed class Server : IDisposable
    {
        readonly WebApplication app;

        public Server()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            app = DiaryServer.Start(Url.TrimEnd('/'));
            Environment.SetEnvironmentVariable("DIARY_API_URL", Url);
            Environment.SetEnvironmentVariable("NETWORK_CHECK_URL", Url);
        }

        public string Url { get; }

        /// <summary>Makes the network probe fail, as it does without a connection.</summary>
        public void GoOffline() => Environment.SetEnvironmentVariable("NETWORK_CHECK_URL", Url + "offline");

        public void Dispose() => app.StopAsync().Wait();
    }

    public static class Folders
    {
        /// <summary>A new private files folder, made the personal folder as the device makes it.</summary>
        public static string NewFiles()
        {
            var files = Directory.CreateTempSubdirectory("diary-").FullName;
            Environment.SetEnvironmentVariable("HOME", files);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);
            return files;
        }

        /// <summary>A new empty database with the app's tables, in a new files folder.</summary>
        public static string NewDatabase()
        {
            var files = NewFiles();
            App.SetDatabaseConnection(new SQLite.SQLiteConnection(Statics.DbPath));
            Helpers.CreateDatabaseTables();
            return files;
        }
    }

    public static class Devices
    {
        public static Device NewDevice() => new Device(Directory.CreateTempSubdirectory("device-").FullName);

        public static Device LoggedIn()
        {
            var device = NewDevice();
            device.Run("tap buttonWelcomeLogin");
            device.Run("type inputEmail alice@example.com");
            device.Run("type inputPass password1");
            device.Run("tap buttonLogin");
            device.Wait("== DrawerScreen");
            return device;
        }

        /// <summary>Runs an action that starts a sync and waits until the sync has stored its time.</summary>
        public static void Synced(Action action)
        {
            var last = LastSync();
            action();
            Until(() => LastSync() > last);
        }

        // Read without Settings.Load, which would store defaults if it ran while the sync saves.
        static DateTime LastSync() => App.Database.Table<Settings>().FirstOrDefault()?.LastSyncLocal ?? DateTime.MinValue;

        public static void Until(Func<bool> condition)
        {
            for (var until = DateTime.Now.AddSeconds(30); !condition(); Thread.Sleep(50))
                Assert.True(DateTime.Now < until, "timed out");
        }
    }
}
