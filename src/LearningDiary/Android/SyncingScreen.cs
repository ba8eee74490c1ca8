/*
 * Shows a progress screen while the synchronizer syncs everything, then closes with an OK result.
 * If the sync fails, an alert says the app is still usable and closes the screen once dismissed.
 * The completion handler is attached before SyncEverything is called, so a result raised during
 * that call still reaches it. Its UI work is wrapped in RunOnUiThread.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarraTro.RestModels;
using LearningDiary.Common;
using RestSharp;


namespace LearningDiary.Android
{
    [Activity(Label = "Syncing", Theme = "@style/LearningDiaryThemeNoBar")]
    public class SyncingScreen : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Syncing);

            var sync = new Synchronizer();
            sync.SyncComplete += (Synchronizer.SyncResult result) =>
            {
                RunOnUiThread(() =>
                {
                    FindViewById<ProgressBar>(Resource.Id.progress).Visibility = ViewStates.Gone;

                    // Both outcomes return Result.Ok, so the caller carries on either way. Only
                    // the failure path waits for the user to press OK first.
                    if (result == Synchronizer.SyncResult.Success)
                    {
                        SetResult(Result.Ok);
                        Finish();
                    }
                    else
                    {
                        var alert = new AlertDialog.Builder(this);
                        alert.SetTitle("It wasn't possible to sync");
                        alert.SetMessage("You can still use the app and sync with your LansaFen Learning Diary later.");
                        alert.SetNeutralButton("OK", (senderAlert, args) =>
                        {
                            SetResult(Result.Ok);
                            Finish();
                        });

                        //run the alert in UI thread to display in the screen
                        Dialog dialog = alert.Create();
                        dialog.Show();
                    }
                });
            };
            sync.SyncEverything();
        }
    }
}
