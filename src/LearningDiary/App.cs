/*
 * Static holder for the shared SQLite connection and app version numbers; Database returns null
 * until SetDatabaseConnection has been called, and each call replaces the previous connection.
 */
namespace LearningDiary
{
    // AppHelper - available anywhere

    public static class App
    {
        private static SQLite.SQLiteConnection conn;
        public static string VersionNumber { get; set; }
        public static int BuildNumber { get; set; }

        public static void SetDatabaseConnection(SQLite.SQLiteConnection connection)
        {
            conn = connection;
        }

        public static SQLite.SQLiteConnection Database
        {
            get
            {
                return conn;
            }
        }

    }
}
