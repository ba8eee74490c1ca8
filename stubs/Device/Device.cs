// Stand-in device: a console program that runs the app on the Android stand-in, reads commands and prints the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace DeviceStub
{
    public class Device
    {
        /// <summary>
        /// Gives the app a private files folder under dataDir (as HOME and the personal folder),
        /// creates its Application class and starts its launcher activity.
        /// </summary>
        public Device(string dataDir)
        {
            var files = Path.GetFullPath(Path.Combine(dataDir, "files"));
            Directory.CreateDirectory(files);
            Environment.SetEnvironmentVariable("HOME", files);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);
            var app = Assembly.Load("LearningDiary");
            Host.Reset(app, files);
            var application = (Application)Activator.CreateInstance(
                app.GetTypes().First(t => t.GetCustomAttribute<ApplicationAttribute>() != null), IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            Application.Context = application;
            application.OnCreate();
            application.StartActivity(app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
        }

        Dialog Dialog => Host.Top?.Dialogs.LastOrDefault();

        /// <summary>Runs one command (see DESIGN.md) and returns the screen after it.</summary>
        public string Run(string command)
        {
            Host.RunPending();
            Host.Toasts.Clear();
            var words = command.Trim().Split(' ', 3);
            var arg = words.Length > 1 ? words[1] : null;
            var top = Host.Top;
            switch (words[0])
            {
                case "start": Application.Context.StartActivity(Host.App.GetTypes().First(t => t.Name == arg)); break;
                case "type": Find<TextView>(arg).Text = words.Length > 2 ? words[2] : string.Empty; break;
                case "ime": Find<TextView>(arg).OnEditorAction(ImeAction.Done); break;
                case "tap": Find<View>(arg).PerformClick(); break;
                case "longtap": Find<View>(arg).PerformLongClick(); break;
                case "item": Find<AbsListView>(arg).PerformItemClick(int.Parse(words[2])); break;
                case "select": Find<Spinner>(arg).SetSelection(int.Parse(words[2])); break;
                case "tab": top.ActionBar.SelectTab(Tabs(top.ActionBar)[int.Parse(arg)]); break;
                case "menu": top.SelectMenuItem(Enumerable.Range(0, top.OptionsMenu.Size()).Select(top.OptionsMenu.GetItem).First(i => Host.Name("Id", i.ItemId) == arg)); break;
                case "home": top.SelectMenuItem(new MenuItem { ItemId = Android.Resource.Id.Home }); break;
                case "pull": Find<SwipeRefreshLayout>(arg).Pull(); break;
                case "date": ((DatePickerDialog)Dialog).SetDate(DateTime.Parse(arg)); break;
                case "button": ((AlertDialog)Dialog).PerformButton(arg); break;
                case "back":
                    if (Dialog != null) Dialog.Cancel();
                    else top.OnKeyDown(Keycode.Back, new KeyEvent(Keycode.Back));
                    break;
                case "wait": return Wait(command.Trim().Substring(5));
                case "screen": break;
                default: throw new ArgumentException("Unknown command: " + command);
            }
            return Screen;
        }

        /// <summary>Waits up to the given seconds for text to show on the screen, running the UI loop.</summary>
        public string Wait(string text, int seconds = 30)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            string screen;
            while (!(screen = Screen).Contains(text))
            {
                if (DateTime.Now > until) throw new TimeoutException("Not on the screen: " + text + "\n" + screen);
                Thread.Sleep(50);
            }
            return screen;
        }

        /// <summary>Runs what is posted to the UI thread, draws the top activity and describes it.</summary>
        public string Screen
        {
            get
            {
                Host.RunPending();
                var top = Host.Top;
                if (top == null) return "(no activity: the app has closed)\n";
                Host.Layout(top.Content);
                var screen = new StringBuilder($"== {top.GetType().Name}: {top.Title} ==\n");
                var bar = top.ActionBar;
                if (Tabs(bar).Any()) screen.AppendLine("tabs: " + string.Join(" | ", bar.Tabs.Select(t => (t == bar.SelectedTab ? "*" : "") + t.Text)));
                var menu = top.OptionsMenu;
                if (menu.Size() > 0)
                    screen.AppendLine("menu: " + string.Join(" | ", Enumerable.Range(0, menu.Size()).Select(menu.GetItem).Select(i => $"{Host.Name("Id", i.ItemId)} \"{i.Title}\"")));
                Print(top.Content, screen, 0);
                if (Dialog is DatePickerDialog picker) screen.AppendLine($"dialog: date picker \"{picker.Title}\" {picker.Date:yyyy-MM-dd}");
                else if (Dialog is AlertDialog alert)
                    screen.AppendLine($"dialog: \"{alert.Title}\" {alert.Message}" + string.Concat(alert.Buttons.Select(b => $" [{b.Key}: {b.Value.Text}]")));
                else if (Dialog != null)
                {
                    screen.AppendLine("dialog:");
                    Host.Layout(Dialog.ContentView);
                    Print(Dialog.ContentView, screen, 1);
                }
                foreach (var toast in Host.Toasts) screen.AppendLine("toast: " + toast);
                return screen.ToString();
            }
        }

        // Tabs show, and can be tapped, only in tab navigation mode.
        static List<ActionBar.Tab> Tabs(ActionBar bar) =>
            bar.NavigationMode == ActionBarNavigationMode.Tabs ? bar.Tabs : new List<ActionBar.Tab>();

        static View[] Shown(View view) =>
            view is DrawerLayout drawer && !drawer.Open ? view.Children.Where(c => c != drawer.DrawerView).ToArray() : view.Children.ToArray();

        static void Print(View view, StringBuilder screen, int depth)
        {
            if (view.Visibility == ViewStates.Gone) return;
            var line = Describe(view);
            if (line != null) screen.Append(' ', depth++ * 2).AppendLine(line);
            if (view is AbsListView list)
            {
                for (int i = 0; i < list.ChildCount; i++)
                    screen.Append(' ', depth * 2).AppendLine($"[{i}]{(list.IsItemChecked(i) ? "*" : "")} " + string.Join(" | ", Flatten(list.GetChildAt(i)).Select(Describe).Where(d => d != null)));
                return;
            }
            foreach (var child in Shown(view)) Print(child, screen, depth);
        }

        static View[] Flatten(View view) => view.Visibility == ViewStates.Gone ? new View[0] : new[] { view }.Concat(Shown(view).SelectMany(Flatten)).ToArray();

        static string Describe(View view)
        {
            var id = Host.Name("Id", view.Id);
            var text = view is TextView textView ? textView.Text.Replace("\n", "\\n") : view is Spinner spinner && spinner.Adapter != null
                ? ((TextView)spinner.Adapter.GetView(spinner.SelectedItemPosition, null, spinner)).Text : string.Empty;
            if (id == null && text == string.Empty) return null;
            return $"{id ?? "-"} {view.GetType().Name}" + (text == string.Empty ? "" : $" \"{text}\"") + (view is TextView { Bold: true } ? " bold" : "") +
                (view.Visibility == ViewStates.Invisible ? " (invisible)" : "") + (view is SwipeRefreshLayout { Refreshing: true } ? " (refreshing)" : "") +
                (view.Enabled ? "" : " (disabled)");
        }

        T Find<T>(string id) where T : View =>
            (Dialog?.ContentView != null ? Flatten(Dialog.ContentView) : Flatten(Host.Top.Content)).OfType<T>().FirstOrDefault(v => Host.Name("Id", v.Id) == id)
            ?? throw new ArgumentException("No " + typeof(T).Name + " " + id + " on the screen");

        public static void Main(string[] args)
        {
            var data = args.Length > 1 && args[0] == "--data" ? args[1] : Path.Combine(Path.GetTempPath(), "learningdiary-device");
            var screen = Console.Out;
            Directory.CreateDirectory(data);
            // The app's own console output goes to a log beside its files, as logcat would keep it.
            Console.SetOut(TextWriter.Synchronized(new StreamWriter(Path.Combine(data, "log.txt"), true) { AutoFlush = true }));
            var device = new Device(data);
            screen.Write(device.Screen);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim() == string.Empty) continue;
                try
                {
                    screen.Write(device.Run(line));
                }
                catch (Exception e)
                {
                    screen.WriteLine("! " + e.Message);
                }
            }
        }
    }
}
