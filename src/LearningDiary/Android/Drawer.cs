/*
 * Hosts the main screen, where a side drawer lists four sections. Choosing one swaps its fragment
 * into the main frame, sets the window title, highlights the row and closes the drawer. A subclass
 * of the support drawer toggle turns drawer open, close, slide and state callbacks into C# events,
 * and the activity uses the open event to keep a row checked. The toggle is built in OnCreate and
 * must exist before OnPostCreate, OnConfigurationChanged and OnOptionsItemSelected pass their
 * calls on to it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using System;
using System.Xml.Serialization;
using LearningDiary.Common;
using GarraTro.RestModels;

namespace LearningDiary.Android
{
    /// <summary>
    /// Because orientation and screen size changes are handled here, a rotation doesn't recreate
    /// the activity, and OnConfigurationChanged passes the change on to the toggle.
    /// </summary>
    [Activity(Label = "Learning Diary", // label will be overridden by current section
        ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.ScreenSize))]
    public class DrawerScreen : Activity
    {
        // Section names
        static readonly string[] Sections = new [] { "Learning Diary", "Manage Tags & Roles", "Analysis", "Settings" };

        // Drawer
        DrawerLayout drawer;
        ListView drawerList;
        MyActionBarDrawerToggle drawerToggle;

        /// <summary>
        /// Called when the activity is first created.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SideMenu);

            // Setup side drawer
            drawer = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            drawerList = FindViewById<ListView>(Resource.Id.leftDrawer);
            // The adapter shows Sections in order, so a row's position is both its index into
            // Sections and its case in DrawerItemClicked.
            drawerList.Adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleListItemActivated1, Sections);
            drawerList.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) => DrawerItemClicked(e.Position);

            // Create our action bar toggle (we must supply our own, not use the built-in)
            drawerToggle = new MyActionBarDrawerToggle(this, drawer, Resource.Drawable.ic_drawer_light, Resource.String.app_name, Resource.String.app_name); // we need our own Drawer toggle for Android as not built-in like for iOS
            drawerToggle.DrawerClosed += (o, args) => 
            { 
            };
            // The first DrawerItemClicked(0) call in OnCreate runs before the list has child views
            // and skips CheckDrawerItem, so on the first open no row is checked yet and row 0 is
            // checked here.
            drawerToggle.DrawerOpened += (o, args) =>
            {
                // Always ensure an item is checked
                if (drawerList.CheckedItemCount == 0)
                {
                    CheckDrawerItem(0);
                }
            };
            // Registering the toggle as the drawer listener routes the drawer's callbacks into the
            // overrides that raise the events above.
            drawer.SetDrawerListener(drawerToggle);

            // Add an up arrow to our action bar
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            ActionBar.SetHomeButtonEnabled(true);
            // Shows the first section on start.
            DrawerItemClicked(0);
        }

        private void DrawerItemClicked(int position)
        {
            // Each drawer position maps to one fragment, and every click creates a new instance.
            global::Android.App.Fragment fragment = null;
            switch (position)
            {
                case 0: fragment = new ResourcesFragment();
                    break;
                case 1: fragment = new TagManagementFragment();
                    break;
                case 2: fragment = new AnalysisFragment();
                    break;
                case 3: fragment = new SettingsFragment();
                    break;
            }

            // Swap in the currently selected fragment
            FragmentManager.BeginTransaction().Replace(Resource.Id.mainFrame, fragment).Commit();

            // Update the title bar (hidden behind drawer before close animation)
            Title = Sections[position];

            // Row views exist only after the list has been laid out. Before that, CheckDrawerItem
            // would find no children to colour.
            if (drawerList.ChildCount > 0) 
            {
                CheckDrawerItem(position); 
            }

            // On the first call in OnCreate the drawer is already closed.
            drawer.CloseDrawer(drawerList);

            // Let the OS know the options menu may have changed
            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Marks the row as checked, paints it in the app's red and paints every other child view
        /// white, so exactly one child is highlighted.
        /// </summary>
        private void CheckDrawerItem(int position)
        {
            drawerList.SetItemChecked(position, true);
            for (int i = 0; i < drawerList.ChildCount; i++)
            {
                if (i != position)
                {
                    drawerList.GetChildAt(i).SetBackgroundColor(global::Android.Graphics.Color.White);
                }
                else
                {
                    drawerList.GetChildAt(i).SetBackgroundColor(Resources.GetColor(Resource.Color.LDRed));
                }
            }
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // SyncState after the state is restored sets the toggle icon to match whether the
            // drawer is open.
            drawerToggle.SyncState();
        }

        public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            drawerToggle.OnConfigurationChanged(newConfig);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toggle's own return value is dropped, and the base class result is returned in
            // all cases.
            drawerToggle.OnOptionsItemSelected(item);
            return base.OnOptionsItemSelected(item);
        }

    }

    // We need new classes to get the Scroll events and Open / Closed events, as Android doesn't provide these handlers
    // http://blog.zengularity.com/xamarin-android-sliding-drawer-and-viewpager
    // http://developer.xamarin.com/recipes/android/ux/standard/drawers_and_drop-downs/standard_drawer_layout/

    public class ActionBarDrawerEventArgs : System.EventArgs
    {
        /// <summary>
        /// The raising override fills in only what its callback has: the view for open, close and
        /// slide, the offset only for slide, and the state only for state changes. Other properties
        /// keep their defaults.
        /// </summary>
        public global::Android.Views.View DrawerView { get; set; }
        public float SlideOffset { get; set; }
        public int NewState { get; set; }
    }

    /// <summary>
    /// Each override raises its event first and then calls the base, so the toggle's own icon and
    /// state handling still runs.
    /// </summary>
    public class MyActionBarDrawerToggle : ActionBarDrawerToggle
    {
        public MyActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes) : base(activity, drawerLayout, drawerImageRes, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
        }

        /// <summary>
        /// The null checks let the callbacks run when no handler is attached.
        /// </summary>
        public event ActionBarDrawerChangedEventHandler DrawerClosed;
        public event ActionBarDrawerChangedEventHandler DrawerOpened;
        public event ActionBarDrawerChangedEventHandler DrawerSlide;
        public event ActionBarDrawerChangedEventHandler DrawerStateChanged;

        public override void OnDrawerClosed(global::Android.Views.View drawerView)
        {
            if (DrawerClosed != null)
            {
                DrawerClosed(this, new ActionBarDrawerEventArgs() { DrawerView = drawerView });
            }
            base.OnDrawerClosed(drawerView);
        }

        public override void OnDrawerOpened(global::Android.Views.View drawerView)
        {
            if (DrawerOpened != null)
            {
                DrawerOpened(this, new ActionBarDrawerEventArgs() { DrawerView = drawerView });
            }
            base.OnDrawerOpened(drawerView);
        }

        public override void OnDrawerSlide(global::Android.Views.View drawerView, float slideOffset)
        {
            if (DrawerSlide != null)
            {
                // The offset runs from 0 when the drawer is closed to 1 when it is fully open.
                DrawerSlide(this, new ActionBarDrawerEventArgs() { DrawerView = drawerView, SlideOffset = slideOffset });
            }
            base.OnDrawerSlide(drawerView, slideOffset);
        }

        public override void OnDrawerStateChanged(int newState)
        {
            if (DrawerStateChanged != null)
            {
                DrawerStateChanged(this, new ActionBarDrawerEventArgs() { NewState = newState });
            }
            base.OnDrawerStateChanged(newState);
        }        
    }
}
