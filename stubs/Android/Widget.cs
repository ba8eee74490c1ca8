// Stand-in for Android.Widget and the support library's widgets: data and events, no drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }
    public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
    }

    public class DatePicker : View
    {
        public DatePicker(Context context) : base(context) { }
    }

    public class TextView : View
    {
        string text = string.Empty;

        public TextView(Context context) : base(context) { }

        public string Text
        {
            get => text;
            set
            {
                text = value ?? string.Empty;
                TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(text));
            }
        }

        public Typeface Typeface { get; set; }
        public bool Bold { get; private set; }
        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetTypeface(Typeface typeface, TypefaceStyle style)
        {
            Typeface = typeface;
            Bold = style == TypefaceStyle.Bold;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void SetTextColor(Color color) { }
        public void SetImeActionLabel(string label, ImeAction actionId) { }

        /// <summary>The keyboard's action key, as pressed on this field.</summary>
        public void OnEditorAction(ImeAction actionId) => EditorAction?.Invoke(this, new EditorActionEventArgs(actionId));

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(ImeAction actionId)
            {
                ActionId = actionId;
            }

            public ImeAction ActionId { get; }
            public bool Handled { get; set; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class Toast
    {
        string text;

        /// <summary>
        /// The duration is ignored, and Show only records the text in Host.Toasts instead of
        /// displaying it.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        public void Show() => Host.Toasts.Add(text);
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        /// <summary>
        /// Does nothing here, unlike Android, where an attached list redraws; rows change only when
        /// AbsListView.Layout or Host.Layout runs.
        /// </summary>
        public void NotifyDataSetChanged() { }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class ArrayAdapter : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly IList objects;

        public ArrayAdapter(Context context, int resource, IList objects)
        {
            this.context = context;
            this.resource = resource;
            this.objects = objects;
        }

        public override int Count => objects.Count;
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? Host.Inflate(context, resource);
            (view as TextView ?? view.FindViewById<TextView>(Resource.Id.Text1)).Text = objects[position]?.ToString();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, (IList)objects) { }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }

        public BaseAdapter Adapter { get; set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        protected void OnItemClick(View view, int position) =>
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, Adapter.GetItemId(position)));

        protected void OnItemSelected(int position) =>
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, Adapter.GetItemId(position)));

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }
    }

    public class AbsListView : AdapterView
    {
        IOnScrollListener scrollListener;
        readonly HashSet<int> checkedItems = new HashSet<int>();

        public AbsListView(Context context) : base(context) { }

        public int CheckedItemCount => checkedItems.Count;
        public bool IsItemChecked(int position) => checkedItems.Contains(position);
        public void SetOnScrollListener(IOnScrollListener listener) => scrollListener = listener;

        public void SetItemChecked(int position, bool value)
        {
            // Any earlier check is always cleared, and unchecking clears every row, unlike
            // Android, which honors the choice mode.
            checkedItems.Clear();
            if (value) checkedItems.Add(position);
        }

        /// <summary>Lays out a row for each adapter position, then tells the scroll listener.</summary>
        public void Layout()
        {
            // Each position gets a row, reusing the old child at that index as convertView.
            var old = Children.ToList();
            RemoveAllViews();
            for (int i = 0; Adapter != null && i < Adapter.Count; i++)
                AddView(Adapter.GetView(i, i < old.Count ? old[i] : null, this));
            // The listener always sees the first row as visible and every row as on screen.
            scrollListener?.OnScroll(this, 0, ChildCount, Adapter?.Count ?? 0);
        }

        /// <summary>Clicks row N, as a user would.</summary>
        public void PerformItemClick(int position)
        {
            if (ChildCount <= position) Layout();
            OnItemClick(GetChildAt(position), position);
        }

        public interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context) { }

        public int SelectedItemPosition { get; private set; }

        public void SetSelection(int position)
        {
            // SelectedItemPosition starts at 0, so no selection event fires until another position
            // is chosen, unlike Android, which reports the first selection at layout.
            if (position == SelectedItemPosition) return;
            SelectedItemPosition = position;
            OnItemSelected(position);
        }
    }
}

namespace Android.Support.V4.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }

        public bool Refreshing { get; set; }
        public event EventHandler Refresh;

        /// <summary>Pulls down, as a user would: starts a refresh when enabled.</summary>
        public void Pull()
        {
            if (!Enabled) return;
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DrawerLayout : ViewGroup
    {
        IDrawerListener listener;

        public DrawerLayout(Context context) : base(context) { }

        public bool Open { get; private set; }
        /// <summary>The drawer is the last child, after the main content.</summary>
        public View DrawerView => GetChildAt(ChildCount - 1);
        public void SetDrawerListener(IDrawerListener drawerListener) => listener = drawerListener;
        /// <summary>
        /// The argument is ignored, since the stub holds a single open flag.
        /// </summary>
        public bool IsDrawerOpen(View drawerView) => Open;

        public void OpenDrawer(View drawerView)
        {
            if (Open) return;
            Open = true;
            // The listener is called at once, with no animation, slide or state-change callbacks,
            // unlike Android.
            listener?.OnDrawerOpened(drawerView);
        }

        public void CloseDrawer(View drawerView)
        {
            if (!Open) return;
            Open = false;
            listener?.OnDrawerClosed(drawerView);
        }

        public interface IDrawerListener
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }
    }
}

namespace Android.Support.V4.App
{
    using Android.Support.V4.Widget;

    public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        readonly DrawerLayout drawerLayout;

        public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            this.drawerLayout = drawerLayout;
        }

        public virtual void OnDrawerClosed(View drawerView) { }
        public virtual void OnDrawerOpened(View drawerView) { }
        public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
        /// <summary>
        /// Does nothing.
        /// </summary>
        public void SyncState() { }
        public void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }

        /// <summary>The home button opens the drawer, or closes it when open.</summary>
        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId != Resource.Id.Home) return false;
            if (drawerLayout.Open) drawerLayout.CloseDrawer(drawerLayout.DrawerView);
            else drawerLayout.OpenDrawer(drawerLayout.DrawerView);
            return true;
        }
    }
}
