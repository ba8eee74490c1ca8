// Stand-in for Android.App: activities, fragments, dialogs and the action bar, run by Host.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }
    public enum ActionBarNavigationMode { Standard, List, Tabs }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute { }

    public class Application : Context
    {
        public static Context Context { get; set; }
        public Application() { }
        public Application(IntPtr javaReference, JniHandleOwnership transfer) { }
        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        readonly FrameLayout content;
        IMenu menu;
        internal Activity Caller;
        internal int RequestCode = -1;
        public Result ResultCode { get; private set; }
        internal Intent ResultData;

        public Activity()
        {
            content = new FrameLayout(this) { Id = Resource.Id.Content };
            FragmentManager = new FragmentManager(this);
        }

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public View Content => content;
        public FragmentManager FragmentManager { get; }
        public readonly List<Dialog> Dialogs = new List<Dialog>();
        ActionBar actionBar;
        public ActionBar ActionBar => actionBar ?? (actionBar = new ActionBar(this));
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public MenuInflater MenuInflater => new MenuInflater();

        /// <summary>The options menu, made on first use and again after InvalidateOptionsMenu.</summary>
        public IMenu OptionsMenu
        {
            get
            {
                if (menu == null)
                {
                    menu = new Menu();
                    OnCreateOptionsMenu(menu);
                    foreach (var fragment in FragmentManager.Fragments.Where(f => f.HasOptionsMenu))
                        fragment.OnCreateOptionsMenu(menu, MenuInflater);
                }
                return menu;
            }
        }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// In this stub Back calls OnBackPressed on key down. In Android the default OnKeyDown only
        /// starts tracking Back, and OnBackPressed runs on the matching key up.
        /// </summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back) return false;
            OnBackPressed();
            return true;
        }

        internal void Resume()
        {
            Resumed = true;
            OnResume();
            foreach (var fragment in FragmentManager.Fragments) fragment.OnResume();
        }

        internal bool Resumed { get; private set; }

        /// <summary>Chooses a menu item: the activity first, then its fragments.</summary>
        public void SelectMenuItem(IMenuItem item)
        {
            if (!OnOptionsItemSelected(item))
                FragmentManager.Fragments.Where(f => f.HasOptionsMenu).Any(f => f.OnOptionsItemSelected(item));
        }

        public void SetContentView(int layoutResId)
        {
            content.RemoveAllViews();
            content.AddView(Host.Inflate(this, layoutResId));
        }

        public T FindViewById<T>(int id) where T : View => content.FindViewById<T>(id);
        public void InvalidateOptionsMenu() => menu = null;
        public void RunOnUiThread(Action action)
        {
            if (Host.OnUiThread) action(); else Host.Post(action);
        }

        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void Finish() => Host.Remove(this);

        public override void StartActivity(Intent intent) => Host.Start(intent, this, -1);
        public void StartActivityForResult(Intent intent, int requestCode) => Host.Start(intent, this, requestCode);
        public void StartActivityForResult(Type type, int requestCode) => StartActivityForResult(new Intent(this, type), requestCode);
    }

    public class ListActivity : Activity
    {
        ListView listView;

        public ListView ListView
        {
            get
            {
                if (listView == null)
                {
                    listView = new ListView(this) { Id = Resource.Id.List };
                    listView.ItemClick += (s, e) => OnListItemClick(listView, e.View, e.Position, e.Id);
                    ((ViewGroup)Content).AddView(listView);
                }
                return listView;
            }
        }

        public BaseAdapter ListAdapter
        {
            get => ListView.Adapter;
            set => ListView.Adapter = value;
        }

        protected internal virtual void OnListItemClick(ListView l, View v, int position, long id) { }
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public Bundle Arguments { get; set; }
        public View View { get; internal set; }
        public bool HasOptionsMenu { get; private set; }
        internal bool Created;
        public FragmentManager FragmentManager => Activity.FragmentManager;

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnResume() { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        public virtual void OnDismiss(IDialogInterface dialog) { }

        /// <summary>
        /// The tag is ignored, the fragment is never added to the FragmentManager, and OnCreate,
        /// OnCreateDialog and OnCreateView run at once. In Android, Show commits a transaction that
        /// adds the fragment under the tag, and the dialog is built when that transaction runs.
        /// </summary>
        public void Show(FragmentManager manager, string tag)
        {
            Activity = manager.Activity;
            OnCreate(null);
            Dialog = OnCreateDialog(null);
            Dialog.Fragment = this;
            Dialog.ContentView = View = OnCreateView(Activity.LayoutInflater, null, null);
            Dialog.Show();
        }

        public void Dismiss() => Dialog.Dismiss();
    }

    public class FragmentManager
    {
        internal readonly Activity Activity;
        readonly Dictionary<int, Fragment> attached = new Dictionary<int, Fragment>();

        internal FragmentManager(Activity activity)
        {
            Activity = activity;
        }

        public IEnumerable<Fragment> Fragments => attached.Values;
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        internal void Replace(int containerViewId, Fragment fragment)
        {
            var container = Activity.FindViewById<ViewGroup>(containerViewId);
            attached[containerViewId] = fragment;
            fragment.Activity = Activity;
            if (!fragment.Created) fragment.OnCreate(null);
            fragment.Created = true;
            container.RemoveAllViews();
            fragment.View = fragment.OnCreateView(Activity.LayoutInflater, container, null);
            if (fragment.View != null) container.AddView(fragment.View);
            if (Activity.Resumed) fragment.OnResume();
            Activity.InvalidateOptionsMenu();
        }
    }

    public class FragmentTransaction
    {
        readonly FragmentManager manager;
        readonly List<Action> steps = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            steps.Add(() => manager.Replace(containerViewId, fragment));
            return this;
        }

        /// <summary>
        /// The steps run at once and 0 is returned. In Android, Commit schedules the transaction on
        /// the main thread for later and returns a negative number unless the transaction was added
        /// to the back stack.
        /// </summary>
        public int Commit()
        {
            steps.ForEach(step => step());
            steps.Clear();
            return 0;
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal readonly Activity Owner;
        internal DialogFragment Fragment;

        public Dialog(Context context)
        {
            Owner = context as Activity ?? Host.Top;
        }

        public string Title { get; private set; }
        public View ContentView { get; internal set; }
        public void SetTitle(string title) => Title = title;
        public bool RequestWindowFeature(int featureId) => true;
        public void SetContentView(View view) => ContentView = view;
        public void Show() => Owner.Dialogs.Add(this);
        public void Cancel() => Dismiss();

        public void Dismiss()
        {
            if (Owner.Dialogs.Remove(this)) Fragment?.OnDismiss(this);
        }
    }

    public class AlertDialog : Dialog
    {
        public readonly Dictionary<string, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons =
            new Dictionary<string, (string, EventHandler<DialogClickEventArgs>)>();

        public AlertDialog(Context context) : base(context) { }

        public string Message { get; internal set; }

        /// <summary>Presses a button ("positive", "negative" or "neutral"), then the dialog closes.</summary>
        public void PerformButton(string which)
        {
            var button = Buttons[which];
            button.Handler?.Invoke(this, new DialogClickEventArgs());
            Dismiss();
        }

        public class Builder
        {
            readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button("positive", text, handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button("negative", text, handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button("neutral", text, handler);
            /// <summary>
            /// Returns the same dialog on every call; in Android each call builds a new
            /// AlertDialog.
            /// </summary>
            public AlertDialog Create() => dialog;

            Builder Button(string which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons[which] = (text, handler);
                return this;
            }
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly IOnDateSetListener listener;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            this.listener = listener;
            Date = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        public DateTime Date { get; private set; }

        /// <summary>Sets the date as a user would, then the dialog closes.</summary>
        public void SetDate(DateTime date)
        {
            Date = date;
            listener.OnDateSet(new DatePicker(Owner), date.Year, date.Month - 1, date.Day);
            Dismiss();
        }

        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth);
        }
    }

    public class ActionBar
    {
        readonly Activity activity;
        public readonly List<Tab> Tabs = new List<Tab>();

        internal ActionBar(Activity activity)
        {
            this.activity = activity;
        }

        public ActionBarNavigationMode NavigationMode { get; set; }
        public Tab SelectedTab { get; private set; }
        /// <summary>
        /// These display settings change nothing in this stub, unlike Android's ActionBar.
        /// </summary>
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetHomeButtonEnabled(bool enabled) { }
        public Tab NewTab() => new Tab(this);

        public void AddTab(Tab tab)
        {
            Tabs.Add(tab);
            if (Tabs.Count == 1) SelectTab(tab);
        }

        /// <summary>
        /// Here, selecting the tab that is already selected raises TabSelected again, and the tab
        /// being left gets no event. In Android such a tab gets a reselect callback, and the
        /// previous tab an unselect callback.
        /// </summary>
        public void SelectTab(Tab tab)
        {
            if (!Tabs.Contains(tab)) return;
            SelectedTab = tab;
            var transaction = activity.FragmentManager.BeginTransaction();
            tab.OnSelected(new TabEventArgs { FragmentTransaction = transaction });
            transaction.Commit();
        }

        public class Tab
        {
            readonly ActionBar bar;

            internal Tab(ActionBar bar)
            {
                this.bar = bar;
            }

            public string Text { get; private set; }
            public event EventHandler<TabEventArgs> TabSelected;
            public Tab SetText(string text) { Text = text; return this; }
            public void Select() => bar.SelectTab(this);
            internal void OnSelected(TabEventArgs e) => TabSelected?.Invoke(this, e);
        }

        public class TabEventArgs : EventArgs
        {
            public FragmentTransaction FragmentTransaction { get; set; }
        }
    }
}
