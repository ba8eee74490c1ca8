// Stand-in for Android.Views: the view tree, inflaters and menus. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum WindowFeatures { NoTitle = 1 }
    [Flags]
    public enum GravityFlags { Center = 17 }
    public enum Keycode { Back = 4 }

    public class KeyEvent
    {
        public KeyEvent(Keycode keyCode)
        {
            KeyCode = keyCode;
        }

        public Keycode KeyCode { get; }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public int Top { get; set; }
        public bool VerticalScrollBarEnabled { get; set; }
        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;

        public virtual IEnumerable<View> Children => Enumerable.Empty<View>();
        public void SetBackgroundColor(Color color) { }
        public void SetPadding(int left, int top, int right, int bottom) { }
        /// <summary>
        /// Always true, unlike Android, which returns false when the view cannot take focus.
        /// </summary>
        public bool RequestFocus() => true;
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
        public void PerformLongClick() => LongClick?.Invoke(this, new LongClickEventArgs(true));

        public T FindViewById<T>(int id) where T : View =>
            Id == id ? this as T : Children.Select(c => c.FindViewById<T>(id)).FirstOrDefault(v => v != null);

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public override IEnumerable<View> Children => children;
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => children[index];
        public void AddView(View child) => children.Add(child);
        public void RemoveAllViews() => children.Clear();
    }

    public class LayoutInflater
    {
        readonly Context context;

        public LayoutInflater(Context context)
        {
            this.context = context;
        }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Host.Inflate(context, resource);
            // With attachToRoot true and a null root, AddView throws here, unlike Android, which
            // then just returns the inflated view.
            if (!attachToRoot) return view;
            root.AddView(view);
            return root;
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
    }

    public interface IMenu
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
        void Clear();
        int Size();
        IMenuItem GetItem(int index);
    }

    public class MenuItem : IMenuItem
    {
        public int ItemId { get; set; }
        public string Title { get; set; }
    }

    public class Menu : IMenu
    {
        readonly List<IMenuItem> items = new List<IMenuItem>();

        /// <summary>
        /// The group and order are ignored, so items keep the order they were added in.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem { ItemId = itemId, Title = title };
            items.Add(item);
            return item;
        }

        public void Clear() => items.Clear();
        public int Size() => items.Count;
        public IMenuItem GetItem(int index) => items[index];
    }

    public class MenuInflater
    {
        static readonly System.Xml.Linq.XNamespace android = "http://schemas.android.com/apk/res/android";

        /// <summary>Adds the items of Resources/menu/NAME.xml.</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            // Only each item's id and title are read.
            foreach (var item in Host.Xml("Resources/menu/" + Host.Name("Menu", menuRes) + ".xml").Elements("item"))
            {
                var id = (string)item.Attribute(android + "id");
                menu.Add(0, Host.Id("Id", id.Substring(id.IndexOf('/') + 1)), 0, (string)item.Attribute(android + "title"));
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Done = 6 }
}
