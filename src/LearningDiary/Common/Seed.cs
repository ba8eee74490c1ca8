/*
 * Builds and installs the seed data: templates, properties, property regions and professions.
 * GetSeedDataFromServer downloads these on a background thread and rewrites a Seed.db file in the
 * personal folder, the same path Statics.SeedPath returns. CopyToMainDatabaseIfNeeded later fills
 * the main App.Database from that file. It does so only while the main database holds no
 * templates, so the seed is loaded once and doesn't overwrite local data.
 */
using RestSharp;
using LearningDiary.Common;
using System.Net;
using System.Threading;
using Android.Content;
using SQLite;
using GarraTro.RestModels;
using GarraTro.RestModels.Responses;
using System;
using System.Linq;
using System.IO;
using System.Net.NetworkInformation;

namespace LearningDiary.Common
{
    public class Seed
    {
        public static void GetSeedDataFromServer()
        {
            // The indicator is turned on here on the calling thread and turned off only in the
            // worker's finally block, so it stays visible until the download ends, fails or
            // throws.
            Helpers.ShowActivityIndicator(true);
            var client = new RestClient(Statics.ApiUrl);
            client.Timeout = 60000;
            var thread = new Thread(() =>
            {
                try
                {
                    var request = new RestRequest("templates");
                
                
                    var response = client.Execute<TemplatesResponse>(request);
                    if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.OK)
                    {
                        var data = response.Data;

						var db = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Seed.db");
						using (var conn = new SQLiteConnection(db, true))
						{
							// Tables are created if absent and then emptied, so each successful
							// download fully replaces the previous seed contents instead of
							// merging with them.
							conn.CreateTable<Template>();
							conn.CreateTable<Property>();
							conn.CreateTable<PropertyRegion>();
							conn.CreateTable<Profession>();
						
							conn.DeleteAll<Template>();
							conn.DeleteAll<Property>();
							conn.DeleteAll<PropertyRegion>();
							conn.DeleteAll<Profession>();
							foreach (var obj in data.Templates)
							{
								conn.Insert(obj);
							}
							foreach (var obj in data.Properties)
							{
								conn.Insert(obj);
							}
							foreach (var obj in data.PropertyRegions)
							{
								conn.Insert(obj);
							}
							foreach (var obj in data.Professions)
							{
								conn.Insert(obj);
							}
						}
					
                        Console.WriteLine("Seed database updated with " + data.Templates.Count() + " templates");
                        Console.WriteLine("Remember the new seed.db file is in the simulator not in the Xamarin project");
                        Console.WriteLine(db);
                    }
                    else
                    {
                        Console.WriteLine("Response status: " + response.ResponseStatus);
                        Console.WriteLine(response.Content.ToString());
                    }
                }
                catch (Exception e)
                {
                    // Any exception, whether from the network or SQLite, is only logged; the
                    // caller gets no result, because the method returns as soon as the thread
                    // starts.
                    Console.WriteLine(e.Message);
                }
                finally
                {
					Helpers.ShowActivityIndicator(false);
                }
            });
            thread.Start();
        }

		public static void CopyToMainDatabaseIfNeeded()
		{
			//if we have no templates we assume we've never loaded seed data
            var hasTemplates = App.Database.Table<Template>().Any();
            if (!hasTemplates) {
                // Reading Statics.SeedPath copies the packaged seed file into place if it is
                // missing. The four tables are cleared before the bulk inserts so that leftover
                // rows can't clash with seed keys, and each InsertAll runs in its own transaction.
                using (var conn = new SQLiteConnection(Statics.SeedPath, true))
                {
                    App.Database.DeleteAll<Template>();
                    App.Database.DeleteAll<Property>();
                    App.Database.DeleteAll<PropertyRegion>();
                    App.Database.DeleteAll<Profession>();
                    
                    App.Database.InsertAll(conn.Table<Template>(), true);		
                    App.Database.InsertAll(conn.Table<Property>(), true);	
                    App.Database.InsertAll(conn.Table<PropertyRegion>(), true);	
                    App.Database.InsertAll(conn.Table<Profession>(), true);	
                    
                }	
                Console.WriteLine("Seed data copied to main database");
            }
			
		}
    }
}
