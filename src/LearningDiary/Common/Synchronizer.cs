/*
 * Two-way sync between the local App.Database and the diary API, authenticated with the stored
 * user id and API key. SyncEverything checks login, network and a busy flag. A worker thread then
 * uploads modified parent tags, then child tags, then resources with their property values, and
 * finally downloads all changes since the last server time. Server-assigned ids replace local ones
 * in place, and old/new pairs go out through OnTagIdsChanged and OnResourceIdsChanged.
 * SyncComplete, like those events, is raised on the worker thread.
 */
using System;
using RestSharp;
using GarraTro.RestModels.Responses;
using System.Net;
using System.Threading;
using Android.Content;
using System.Collections.Generic;
using GarraTro.RestModels;
using System.Linq;
using RestSharp.Authenticators;
using System.Runtime.CompilerServices;
using GarraTro;

namespace LearningDiary.Common
{
public class Synchronizer
	{
		/// <summary>
		/// NotAuthorized and NoConnection are raised synchronously before any thread starts;
		/// Success and TriedAndFailed come from the worker and depend only on the final download
		/// step, not on the uploads.
		/// </summary>
		public enum SyncResult { Success, TriedAndFailed, NoConnection, NotAuthorized } 

		public event Action<SyncResult> SyncComplete;
		public event Action<List<EntityIdChange>> OnResourceIdsChanged;
		public event Action<List<EntityIdChange>> OnTagIdsChanged;

		/// <summary>
		/// Guards against overlapping syncs: it is set before the worker starts and cleared by the
		/// worker at its end, so a call in between only logs and returns without raising
		/// SyncComplete.
		/// </summary>
		public bool SyncInProgress { get; set; }

		public void SyncEverything()
		{
			var settings = new Settings().Load();
						
			if (!settings.LoggedIn)
			{
				if (SyncComplete != null)
				{
					SyncComplete(SyncResult.NotAuthorized);
				}
				return;
			}

      if (!Helpers.IsNetworkAvailable()) {
					if (SyncComplete != null)
						SyncComplete (SyncResult.NoConnection);
          return;
      }

			if (SyncInProgress) {
					System.Console.WriteLine ("Sync already in progress");
					return;
			}

			SyncInProgress = true;

			System.Console.WriteLine("Last sync was " + settings.LastSyncServer.ToUniversalTime() + " server time, " + settings.LastSyncLocal.ToUniversalTime() + " local time");

            // The cutoff comes from the server-reported time saved by the previous sync, not the
            // device clock, so device clock skew doesn't shift which changes are requested.
            var lastSyncTicks = settings.LastSyncServer.ToUniversalTime().Ticks;
			var client = new RestClient(Statics.ApiUrl);
			client.Authenticator = new HttpBasicAuthenticator(settings.UserId.ToString(), settings.ApiKey);
			
			client.Timeout = 60000;

            Helpers.ShowActivityIndicator (true);
			var thread = new Thread(() =>
			{    
                var idChanges = new List<EntityIdChange>();
				// upload tags
				var tags = App.Database.Query<Tag>("SELECT * FROM Tag WHERE ModifiedSinceLastSync=1 AND IsParent=1");
				// Parent tags go first because UpdateTagId repoints children's ParentId to the
				// parent's server id and marks those children modified; the child query below, run
				// afterwards, then picks them up with the right parent.
				foreach (var t in tags) {
					var request = new RestRequest("tags?lastsync=" + lastSyncTicks, Method.POST);
					request.RequestFormat = DataFormat.Json;
					request.AddBody (t);
					IRestResponse<TagPostResponse> response = client.Execute<TagPostResponse> (request);
					if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.OK) {
						TagPostResponse data = response.Data;

						// The local row is renumbered even when both ids are equal; in that case
						// UpdateTagId only clears the modified flag.
						UpdateTagId (data.LocalTagId, data.ServerTagId);
						
						if (data.ServerTagId != data.LocalTagId) {
							idChanges.Add(new EntityIdChange {
								NewId = data.ServerTagId,
								OldId = data.LocalTagId
							}); 
						}
						
						System.Console.WriteLine ("Commit finished at " + DateTime.Now + " for modified parent tag " + data.LocalTagId);
					} else {
						// A failed tag upload is only logged; its modified flag stays set, so the
						// tag is sent again on the next sync.
						Console.WriteLine ("Response status: " + response.ResponseStatus);
						Console.WriteLine (response.Content.ToString ());
					}
					}
                var childTags = App.Database.Query<Tag>("SELECT * FROM Tag WHERE ModifiedSinceLastSync=1 AND IsParent=0");
                foreach (var t in childTags) {
                    var request = new RestRequest("tags?lastsync=" + lastSyncTicks, Method.POST);
                    request.RequestFormat = DataFormat.Json;
                    request.AddBody (t);
                    IRestResponse<TagPostResponse> response = client.Execute<TagPostResponse> (request);
                    if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.OK) {
                        TagPostResponse data = response.Data;
                        
                        UpdateTagId (data.LocalTagId, data.ServerTagId);
                        
                        if (data.ServerTagId != data.LocalTagId) {
                            idChanges.Add(new EntityIdChange {
                                NewId = data.ServerTagId,
                                OldId = data.LocalTagId
                            });
                        }
                        
                        System.Console.WriteLine ("Commit finished at " + DateTime.Now + " for modified child tag " + data.LocalTagId);
                    } else {
                        Console.WriteLine ("Response status: " + response.ResponseStatus);
                        Console.WriteLine (response.Content.ToString ());
                    }
                }
                
                // HANDLE CHANGED IDS DUE TO TAG UPDATES
                if (idChanges.Any() && OnTagIdsChanged != null)
                    OnTagIdsChanged(idChanges);   

                // upload resources 
                var resources = App.Database.Query<Resource>("SELECT * FROM Resource WHERE ModifiedSinceLastSync=1");
                // The list is replaced, not cleared, after the tag event fires, so tag handlers
                // keep an unchanged list and resource changes are reported separately.
                idChanges = new List<EntityIdChange>();
                foreach (var r in resources) {
					var request = new RestRequest("resources", Method.POST);
                    request.RequestFormat = DataFormat.Json;
                    // Unlike tag uploads, resource uploads carry no lastsync parameter; the
                    // payload bundles the resource with its property values so both are sent in
                    // one request.
                    var payload = new ResourceWithValues(r, DatabaseRetrieval.ValuesForResource(r.ResourceId));
                    payload.SpecifyDateTimeKindsForSerialization();
                    request.AddBody (payload);
                    IRestResponse<ResourcePostResponse> response = client.Execute<ResourcePostResponse> (request);
                    // Gone is treated as handled: the server no longer has the resource, so it is
                    // marked unmodified and deleted locally, instead of being retried.
                    if (response.ResponseStatus == ResponseStatus.Completed && (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Gone)) {
                        ResourcePostResponse data = response.Data;
                        
                        if (response.StatusCode == HttpStatusCode.OK) {
                            // The resource and its property values move to the server id together,
                            // because values still keyed by the local id would no longer match
                            // their resource. Example: local id 12 returned as server id 305 makes
                            // the Resource row and all its PropertyValue rows use 305.
                            App.Database.Execute ("UPDATE Resource SET ResourceId=?, VersionId=?, ModifiedSinceLastSync=0 WHERE ResourceId=?",
                                                  new object[] {
                                data.ServerResourceId,
                                data.ServerVersionId,
                                data.LocalResourceId
                            });
                            App.Database.Execute ("UPDATE PropertyValue SET ResourceId=? WHERE ResourceId=?",
                                                  new object[] {
                                data.ServerResourceId,
                                data.LocalResourceId
                            });
                            if (data.ServerResourceId != data.LocalResourceId) {
                                idChanges.Add(new EntityIdChange {
                                    NewId = data.ServerResourceId,
                                    OldId = data.LocalResourceId
                                });
                            }
                        }
                        else if (response.StatusCode == HttpStatusCode.Gone) {
                            App.Database.Execute ("UPDATE Resource SET ModifiedSinceLastSync=0, Deleted=1 WHERE ResourceId=?",
                                                  new object[] {
                                r.ResourceId
                            });
                        }
                        
                        System.Console.WriteLine ("Commit finished at " + DateTime.Now + " for modified resource " + r.ResourceId);
                    } else {
                        Console.WriteLine ("Response status: " + response.ResponseStatus);
                        Console.WriteLine (response.Content.ToString ());
                    }
                }
                
                // HANDLE CHANGED IDS DUE TO RESOURCE UPDATES
                if (idChanges.Any() && OnResourceIdsChanged != null)
                    OnResourceIdsChanged(idChanges);
                            
                // retrieve any changes from server
				var request2 = new RestRequest("learningdiary", Method.GET);
				// The download runs whether or not the uploads succeeded, and only its outcome
				// decides between Success and TriedAndFailed.
				request2.AddParameter ("since", lastSyncTicks);
				IRestResponse<LearningDiaryResponse> response2 = client.Execute<LearningDiaryResponse> (request2);
				if (response2.ResponseStatus == ResponseStatus.Completed && response2.StatusCode == HttpStatusCode.OK) {
					LearningDiaryResponse data = response2.Data;
					
					// templates
					foreach (var t in data.Templates) {
						// Each downloaded row replaces any local row with the same key by delete
						// then insert, so downloading the same item again doesn't duplicate it.
						App.Database.Delete<Template>(t.TemplateId);
						App.Database.Insert (t);
					}

					// property regions
					foreach (var t in data.PropertyRegions) {
						App.Database.Delete<PropertyRegion>(t.PropertyRegionId);
						App.Database.Insert (t);
					}

					// properties
					foreach (var t in data.Properties) {
						App.Database.Delete<Property>(t.PropertyId);
						App.Database.Insert (t);
					}

					// tags
					foreach (var t in data.Tags) {
						App.Database.Delete<Tag>(t.TagId);
						t.DateModifiedLocal = DateTime.Now;
						App.Database.Insert (t);
					}

					// resources
					foreach (var r in data.Resources) {
						App.Database.Delete<Resource>(r.ResourceId);
						// A resource's old property values are deleted along with it, so the
						// values inserted below form its complete new set instead of adding to
						// stale ones.
						App.Database.Execute("DELETE FROM PropertyValue WHERE ResourceId=?", new object[] { r.ResourceId } );
						r.DateModifiedLocal = DateTime.Now;
						App.Database.Insert (r);
					}
					
					// values
					foreach (var t in data.PropertyValues) {
						// no need to delete here as values are only inserted as part of resources (above)
						App.Database.Insert (t);
					}
					
					// attachments
					foreach (var t in data.Attachments) {
						App.Database.Delete<Attachment>(t.AttachmentId);
						App.Database.Insert (t);
					}

					// appraisals
					foreach (var t in data.Appraisals) {
						App.Database.Delete<Appraisal>(t.AppraisalId);
						App.Database.Insert (t);
					}

					// professions
					foreach (var t in data.Professions) {
						App.Database.Delete<GarraTro.RestModels.Profession>(t.ProfessionId);
						App.Database.Insert (t);
					}


					// Profession and current appraisal come from the server's user record and are
					// saved below with the sync times.
					settings.ProfessionId = data.User.ProfessionId;
					settings.CurrentAppraisalId = data.User.CurrentAppraisalId;

					System.Console.WriteLine ("Update finished at " + DateTime.Now + " (" + data.Resources.Count + " resources)");
					// The server's clock becomes the next sync's cutoff. Settings are saved only
					// after a successful download, so a failed one leaves the cutoff unchanged and
					// the next sync requests the same range again.
					settings.LastSyncServer = data.ServerTime;
					settings.LastSyncLocal = DateTime.Now;
					settings.Save();

					if (SyncComplete != null)
						SyncComplete (SyncResult.Success);
                   
                    Helpers.ShowActivityIndicator (false);
				} else {
					Console.WriteLine ("Response status: " + response2.ResponseStatus);
					Console.WriteLine (response2.Content.ToString ());
					if (SyncComplete != null)
						SyncComplete (SyncResult.TriedAndFailed);
                    Helpers.ShowActivityIndicator (false);
				}
                SyncInProgress = false;
			});
			thread.Start();

		}

		/// <summary>
		/// Renumbers a tag from its local id to its server id and clears its modified flag in one
		/// statement. When the ids differ, each resource whose tag list holds the old id gets it
		/// swapped and is re-saved through DatabaseSaving.SaveToDatabase. With tags "5,7" and 5
		/// becoming 120, the list becomes "7,120", since the new id is appended at the end. Child
		/// tags whose ParentId is 5 are repointed to 120 and marked modified.
		/// </summary>
		private static void UpdateTagId(int oldId, int newId)
		{
            //Update the app database tag id
            App.Database.Execute ("UPDATE Tag SET TagId=?, ModifiedSinceLastSync=0 WHERE TagId=?", newId, oldId);
			
			//Update tagids in resources (there's a tagids string)
			if (oldId != newId) {
				foreach (var r in App.Database.Table<Resource>()) {
					var tags = r.TagIdsArray.ToList ();
					if (tags.Contains (oldId)) {
						tags.Remove (oldId);
						tags.Add (newId);
						r.TagIds = String.Join (",", tags.ToArray ());
						//we need to post the old version back up to the server to update the server tag ids
						DatabaseSaving.SaveToDatabase (r);
											
					}
				}
				
				App.Database.Execute ("UPDATE Tag SET ParentId=?, ModifiedSinceLastSync=1 WHERE ParentId=?", newId, oldId);

			}
		}

		/// <summary>
		/// Sends the profession stored in settings as a path segment of a bodyless PUT, on its own
		/// thread with a shorter 10-second timeout. Failures are only logged, with nothing retried
		/// or reported to the caller.
		/// </summary>
		public void UpdateProfession(Settings settings)
		{
			var client = new RestClient(Statics.ApiUrl);
			client.Authenticator = new HttpBasicAuthenticator(settings.UserId.ToString(), settings.ApiKey);
			client.Timeout = 10000;
            var thread = new Thread(() =>
            {
                var request = new RestRequest("user/profession/" +settings.ProfessionId, Method.PUT);
                request.RequestFormat = DataFormat.Json;
                IRestResponse<UserUpdateResponse> response = client.Execute<UserUpdateResponse>(request);
                if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.OK)
                {
                    Console.WriteLine("Profession updated at " + DateTime.Now);
                }
                else
                {
                    Console.WriteLine("Response status: " + response.ResponseStatus);
                    Console.WriteLine(response.Content.ToString());
                }
            });
            thread.Start();
		}

        /// <summary>
        /// An old/new id pair for a tag or resource renumbered after upload; lists of these are
        /// passed to OnTagIdsChanged and OnResourceIdsChanged.
        /// </summary>
        public class EntityIdChange
        {
            public int OldId;
            public int NewId;
        }

	}

}
