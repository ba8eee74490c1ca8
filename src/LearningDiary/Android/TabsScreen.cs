/*
 * Sets up an action bar with four tabs: Entries, Tags & Roles, Analysis and Settings. Selecting a
 * tab replaces the content area with a new instance of that tab's fragment, inside the transaction
 * the action bar supplies. The Entries tab is marked selected and added first.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace LearningDiary.Android
{
    [Activity(Label = "Learning Diary")]
    public class TabsScreen : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;
            ActionBar.SetDisplayShowHomeEnabled(true);
            ActionBar.SetDisplayShowTitleEnabled(true);

            ActionBar.Tab tab = ActionBar.NewTab();
            tab.SetText("Entries");
            tab.Select();
            tab.TabSelected += (sender, args) =>
            {
                // The action bar commits this transaction itself, so the handler only calls
                // Replace. A new fragment is built on each selection.
                args.FragmentTransaction.Replace(global::Android.Resource.Id.Content, new ResourcesFragment());
            };

            ActionBar.AddTab(tab);

            tab = ActionBar.NewTab();
            tab.SetText("Tags & Roles");
            tab.TabSelected += (sender, args) =>
            {
                args.FragmentTransaction.Replace(global::Android.Resource.Id.Content, new TagManagementFragment());
            };

            ActionBar.AddTab(tab);

            tab = ActionBar.NewTab();
            tab.SetText("Analysis");
            tab.TabSelected += (sender, args) =>
            {
                args.FragmentTransaction.Replace(global::Android.Resource.Id.Content, new AnalysisFragment());
            };

            ActionBar.AddTab(tab);

            tab = ActionBar.NewTab();
            tab.SetText("Settings");
            tab.TabSelected += (sender, args) =>
            {
                args.FragmentTransaction.Replace(global::Android.Resource.Id.Content, new SettingsFragment());
            };

            ActionBar.AddTab(tab);
        }
    }
}
