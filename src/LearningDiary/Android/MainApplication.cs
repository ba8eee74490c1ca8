using System;
using Android.App;
using Android.Runtime;
using LearningDiary.Common;

namespace LearningDiary.Android
{
    /// <summary>
    /// The app's start: opens the database, makes its tables, copies the seed data the first time
    /// and reads the version from the package.
    /// </summary>
    [Application]
    public class MainApplication : Application
    {
        public MainApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            App.SetDatabaseConnection(new SQLite.SQLiteConnection(Statics.DbPath));
            Helpers.CreateDatabaseTables();
            Seed.CopyToMainDatabaseIfNeeded();

            var info = PackageManager.GetPackageInfo(PackageName, 0);
            App.VersionNumber = info.VersionName;
            App.BuildNumber = info.VersionCode;
        }
    }
}
