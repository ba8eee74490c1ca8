/*
 * Chains the first-run screens through StartActivityForResult: login, then the syncing screen,
 * then profession selection. Each one is started from OnActivityResult when the one before it
 * reports Ok. Finished clears FirstRun before opening DrawerScreen, so later launches skip the
 * chain.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using LearningDiary.Common;

namespace LearningDiary.Android
{
    /// <summary>
    /// On a first run, offers logging in (then a sync) or going on without an account, then the
    /// profession choice when none is set; otherwise goes straight to the main screen.
    /// </summary>
    [Activity(Label = "Learning Diary", MainLauncher = true)]
    public class WelcomeScreen : Activity
    {
        const int LoginRequest = 1;
        const int SyncRequest = 2;
        const int ProfessionRequest = 3;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (!new Settings().Load().FirstRun)
            {
                Finished();
                return;
            }

            SetContentView(Resource.Layout.Welcome);
            FindViewById<Button>(Resource.Id.buttonWelcomeLogin).Click += (sender, e) => StartActivityForResult(typeof(LoginScreen), LoginRequest);
            FindViewById<Button>(Resource.Id.buttonWelcomeSkip).Click += (sender, e) => SelectProfessionIfNeeded();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // A cancelled screen, such as backing out of login, leaves the welcome buttons up so
            // the user can try again or skip.
            if (resultCode != Result.Ok)
                return;

            // Each Ok moves one step along the chain. The last branch can only be the profession
            // screen, whose Ok ends the first run.
            if (requestCode == LoginRequest)
                StartActivityForResult(typeof(SyncingScreen), SyncRequest);
            else if (requestCode == SyncRequest)
                SelectProfessionIfNeeded();
            else
                Finished();
        }

        void SelectProfessionIfNeeded()
        {
            // A ProfessionId of 0 means none is set.
            if (new Settings().Load().ProfessionId == 0)
                StartActivityForResult(typeof(SelectProfessionScreen), ProfessionRequest);
            else
                Finished();
        }

        void Finished()
        {
            var settings = new Settings().Load();
            // FirstRun is cleared before the main screen opens, so the next launch goes straight
            // there.
            settings.FirstRun = false;
            settings.Save();
            StartActivity(typeof(DrawerScreen));
            // The welcome screen closes, so Back from the main screen does not return to it.
            Finish();
        }
    }
}
