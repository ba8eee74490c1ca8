/*
 * Fills the account screen from saved settings, with heading text and the main button label
 * depending on whether the user is logged in. Long-pressing the icon shows the app and Android
 * versions. When logged in, the main button asks for confirmation, then wipes local data and
 * settings. Otherwise it sets the first-run flag. Both paths end on the welcome screen, and a
 * second button reopens role selection.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LearningDiary.Common;

using System.Linq;


namespace LearningDiary.Android
{
	public class SettingsFragment : Fragment
	{
		public override void OnCreate(Bundle savedInstanceState)
		{
			SetHasOptionsMenu(false);
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.SettingsScreen, container, false);

			var heading1 = view.FindViewById<TextView>(Resource.Id.text_settingsheading1);
			var heading2 = view.FindViewById<TextView>(Resource.Id.text_settingsheading2);
			var heading3 = view.FindViewById<TextView>(Resource.Id.text_settingsheading3);
			var icon = view.FindViewById<ImageView>(Resource.Id.image_settingsiconview);
			var btn = view.FindViewById<Button>(Resource.Id.button_accountsettings);
			var ReselectRolesBtn = view.FindViewById<Button>(Resource.Id.button_reselectroles);

			if (heading1 != null)
			{
				// Settings are loaded here for display and again inside the click handler, so the
				// button acts on the state at the moment of the click.
				var settings = new Settings().Load();
				if (settings.LoggedIn)
				{
					heading1.Text = "Logged in as...";
					heading2.Text = settings.Name + "\n" + settings.Email;
					// "{0:d MMM}" prints the day and abbreviated month, and "{0:t}" prints the
					// short time, both from the same LastSyncLocal value.
					heading3.Text = string.Format("Last sync was on {0:d MMM} at {0:t}", settings.LastSyncLocal);
					btn.Text = "Log out";
				}
				else
				{
					heading1.Text = "You are not logged in.";
					heading3.Text = string.Empty;
					heading2.Text = "If you log in or create an account any entries on this device will be preserved and synced automatically.";
					btn.Text = "Log in or create account";
				}
			}
			icon.LongClick += (a, c) =>
			{
				var alert = new AlertDialog.Builder(this.Activity);
				alert.SetTitle("App version");
				alert.SetMessage($"You are running version {App.VersionNumber} (build {App.BuildNumber}) of the Learning Diary. You have Android version {Build.VERSION.Sdk}.");
				alert.SetPositiveButton("OK", (s, i) => { });
				alert.Create().Show();
			};
			btn.Click += (a, c) =>
			{
				var settings = new Settings().Load();
				if (settings.LoggedIn)
				{
					var alert = new AlertDialog.Builder(this.Activity);
					alert.SetTitle("Are you sure?");
					alert.SetMessage("All entries will be removed from this device, but they will stay in your account at lansafen.com");
					// The deletions run only after the user confirms. They clear local entries,
					// tags, attachments, appraisals, notes and property values.
					alert.SetPositiveButton("Log out", (s, i) => 
					{
						App.Database.DeleteAll<GarraTro.RestModels.Resource>();
						App.Database.DeleteAll<GarraTro.RestModels.Tag>();
						App.Database.DeleteAll<GarraTro.RestModels.Attachment>();
						App.Database.DeleteAll<GarraTro.RestModels.Appraisal>();
						App.Database.DeleteAll<GarraTro.RestModels.DevNote>();
						App.Database.DeleteAll<GarraTro.RestModels.PropertyValue>();
						// A freshly constructed Settings is saved over the old one, which resets
						// the stored login state before the welcome screen opens.
						settings = new Settings();
						settings.Save();
						this.StartActivity(new Intent(this.Activity, typeof(WelcomeScreen)));
					});
					alert.SetNegativeButton("Cancel", (k, l) => { });
					alert.Create().Show();
				}
				else
				{
					// FirstRun is set to true and saved before the welcome screen is started.
					settings.FirstRun = true;
					settings.Save();
					this.StartActivity(new Intent(this.Activity, typeof(WelcomeScreen)));
				}
			};
			ReselectRolesBtn.Click += (a, c) =>
			{
				// Opens role selection without changing settings or stored data.
				this.StartActivity(new Intent(this.Activity, typeof(SelectProfessionScreen)));
			};
			return view;
		}


	}
}
