// Stand-in for the Android host's running part: the UI loop, the activity stack and the app's resources.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public static class Host
    {
        static readonly XNamespace ns = "http://schemas.android.com/apk/res/android";
        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, Type> viewTypes = typeof(View).Assembly.GetTypes()
            .Where(t => typeof(View).IsAssignableFrom(t)).ToDictionary(t => t.Name);
        static Thread ui;
        static Type designer;

        public static Assembly App { get; private set; }
        public static string AppDir { get; private set; }
        public static string FilesDir { get; private set; }
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<string> Toasts = new List<string>();
        public static Activity Top => Activities.LastOrDefault();

        /// <summary>
        /// Makes the calling thread the UI thread and finds the app's resources through its
        /// ResourceDesignerAttribute.
        /// </summary>
        public static void Reset(Assembly app, string filesDir)
        {
            ui = Thread.CurrentThread;
            while (queue.TryDequeue(out _)) { }
            Activities.Clear();
            Toasts.Clear();
            App = app;
            AppDir = Path.GetDirectoryName(app.Location);
            FilesDir = filesDir;
            designer = app.GetType(app.GetCustomAttribute<Runtime.ResourceDesignerAttribute>().FullName);
        }

        public static bool OnUiThread => Thread.CurrentThread == ui;
        public static void Post(Action action) => queue.Enqueue(action);

        public static void RunPending()
        {
            while (queue.TryDequeue(out var action)) action();
        }

        internal static void Start(Intent intent, Activity caller, int requestCode) => Post(() =>
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            activity.Title = intent.Component.GetCustomAttribute<ActivityAttribute>()?.Label;
            Activities.Add(activity);
            activity.OnCreate(null);
            activity.OnPostCreate(null);
            activity.Resume();
        });

        internal static void Remove(Activity activity) => Post(() =>
        {
            var wasTop = activity == Top;
            if (!Activities.Remove(activity)) return;
            if (activity.RequestCode >= 0 && activity.Caller != null)
                activity.Caller.OnActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            if (wasTop && Top != null) Top.Resume();
        });

        static IEnumerable<FieldInfo> Fields(string kind) =>
            (designer?.GetNestedType(kind)?.GetFields() ?? new FieldInfo[0]).Concat(typeof(Resource).GetNestedType(kind)?.GetFields() ?? new FieldInfo[0]);

        /// <summary>The name of a resource id, as written in the resources ("text1" for android:id/text1).</summary>
        public static string Name(string kind, int id)
        {
            var field = Fields(kind).FirstOrDefault(f => (int)f.GetValue(null) == id);
            return field == null ? null : field.DeclaringType.DeclaringType == typeof(Resource) ? field.Name.ToLowerInvariant() : field.Name;
        }

        public static int Id(string kind, string name) =>
            (int)(Fields(kind).FirstOrDefault(f => f.Name == name) ?? Fields(kind).First(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))).GetValue(null);

        internal static XElement Xml(string path) => XDocument.Load(Path.Combine(AppDir, path)).Root;

        internal static string Value(string type, string name) =>
            Directory.GetFiles(Path.Combine(AppDir, "Resources", "values"), "*.xml").SelectMany(f => XDocument.Load(f).Root.Elements(type))
                .First(e => (string)e.Attribute("name") == name).Value;

        static int RefId(string value) => value.StartsWith("@android:id/")
            ? Id("Id", value.Substring(12)) : Id("Id", value.Substring(value.IndexOf('/') + 1));

        static string Text(string value) => value.StartsWith("@string/") ? Value("string", value.Substring(8)) : value;

        public static View Inflate(Context context, int layout)
        {
            if (layout == Resource.Layout.SimpleListItemActivated1)
                return new TextView(context) { Id = Resource.Id.Text1 };
            return Build(context, Xml("Resources/layout/" + Name("Layout", layout) + ".axml"));
        }

        static View Build(Context context, XElement element)
        {
            var name = element.Name.LocalName.Split('.').Last();
            // An unknown element becomes a plain View or ViewGroup here, unlike Android, which
            // throws InflateException.
            var type = viewTypes.TryGetValue(name, out var known) ? known : element.HasElements ? typeof(ViewGroup) : typeof(View);
            var view = (View)Activator.CreateInstance(type, context);
            // Only the id, text and visibility attributes are read, and all others are ignored.
            var id = (string)element.Attribute(ns + "id");
            if (id != null) view.Id = RefId(id);
            var text = (string)element.Attribute(ns + "text");
            if (text != null && view is TextView textView) textView.Text = Text(text);
            var visibility = (string)element.Attribute(ns + "visibility");
            if (visibility != null) view.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Build(context, child));
            return view;
        }

        /// <summary>Draws a view tree: lists lay out a row for each adapter position.</summary>
        public static void Layout(View view)
        {
            // Every adapter position gets a row, not only those that would fit on screen.
            if (view is ListView list) list.Layout();
            if (view is ViewGroup group)
                foreach (var child in group.Children.ToList()) Layout(child);
        }
    }
}
