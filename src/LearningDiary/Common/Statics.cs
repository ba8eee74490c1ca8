/*
 * Central paths, endpoint and timing constants shared across the app. The API base URL can be
 * overridden by the DIARY_API_URL environment variable.
 */
using System.IO;
using Android.App;
using Android.Content.Res;
using Android.Content;
using System;

namespace LearningDiary.Common
{
	public static class Statics
	{

		public static string ApiUrl
		{
			get
			{
				return System.Environment.GetEnvironmentVariable("DIARY_API_URL") ?? "https://api.diary-service.example/";
			}
		}
		
		public static int SaveDebounce = 500;//milliseconds
		public static int SyncDebounce = 10000;//milliseconds
				
		public static string DbPath {
			get 
			{
				return Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), "learningdiary.db");
			}
		}

		public static string SeedPath
		{
			get {
				string dbfile = "Seed.db";
				var appSupportDir = System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal);
				var destinationPath = Path.Combine (appSupportDir, dbfile);
			
				// The packaged Seed.db asset is copied only when no file exists, so a seed written
				// later by Seed.GetSeedDataFromServer at this same path is kept and not replaced
				// by this getter.
				if(!File.Exists(destinationPath))
				{
					using(Stream asset = Application.Context.Assets.Open(dbfile))
					{
						using (Stream dest = Application.Context.OpenFileOutput(dbfile, FileCreationMode.Private))
						{
							asset.CopyTo(dest);
						}
					}
				}
				return destinationPath;				
			}
		}
		
	}
}
