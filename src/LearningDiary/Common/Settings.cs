/*
 * Holds the app's per-user settings as a single row in App.Database. Load creates the table if
 * needed and saves the constructor defaults when the table is empty; otherwise it copies the
 * stored values onto this instance. Save replaces whatever rows exist with this one.
 */
using System;
using Android.Content;

namespace LearningDiary.Common
{
	public class Settings
	{
		public bool FirstRun {get;set;}
		public bool LoggedIn {get;set;}
		public int UserId {get;set;}
		public string ApiKey { get; set; }
		public string Email {get;set;}
		public string Name {get;set;}
		public DateTime LastSyncServer {get;set;}
		public DateTime LastSyncLocal {get;set;}
		public decimal DbVersion { get; set; } //the current version of the Seed.db
		public int ProfessionId { get; set; } 
		public int CurrentAppraisalId { get; set; } 
		public DateTime SnoozeLengthWarningUntil {get;set;} //time at which we again warn about entry size

		public Settings()
		{
			// Defaults describe a fresh install: not logged in, no user, profession or appraisal,
			// and both sync timestamps set to a fixed early time, so the first sync asks for
			// changes since that early cutoff.
			FirstRun = true;
			LoggedIn = false;
			UserId = 0;
			ApiKey = String.Empty;
			Email = String.Empty;
			Name = String.Empty;
			LastSyncServer = new DateTime (2000, 1, 1);
			LastSyncLocal = new DateTime (2000, 1, 1);
			DbVersion = 1.8m;
			ProfessionId = 0;
			CurrentAppraisalId = 0;
			SnoozeLengthWarningUntil = new DateTime (2000, 1, 1);
		}

		public Settings Load()
		{
			App.Database.CreateTable<Settings> ();
			if (App.Database.Table<Settings> ().Count () == 0)
				Save ();
			else {
				// If several rows exist, each overwrites the one before, so the last row read
				// wins.
				foreach (var s in App.Database.Table<Settings>()) {
					FirstRun = s.FirstRun;
					LoggedIn = s.LoggedIn;
					UserId = s.UserId;
					ApiKey = s.ApiKey;
					Email = s.Email;
					Name = s.Name;
					LastSyncServer = s.LastSyncServer;
					LastSyncLocal = s.LastSyncLocal;
					DbVersion = s.DbVersion;
					ProfessionId = s.ProfessionId;
					CurrentAppraisalId = s.CurrentAppraisalId;
					SnoozeLengthWarningUntil = s.SnoozeLengthWarningUntil;
				}
			}
			return this;
		}

		public void Save()
		{
			App.Database.DeleteAll<Settings> (); //only keep one copy of settings at a time
			App.Database.Insert(this);
		}
	}
}
