// Stand-in for Android.Content, Android.OS, Android.Graphics and the other small framework types the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Android.App;

namespace Java.Lang
{
    public class Object { }
}

namespace Android
{
    /// <summary>The framework's own resources that the app names.</summary>
    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleListItemActivated1 = 0x01090016;
        }

        public static class Id
        {
            public const int Content = 0x01020002;
            public const int List = 0x0102000a;
            public const int Text1 = 0x01020014;
            public const int Home = 0x0102002c;
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.Content
{
    public enum FileCreationMode { Private = 0, Append = 32768 }

    public abstract class Context : Java.Lang.Object
    {
        public Res.Resources Resources => new Res.Resources();
        public Res.AssetManager Assets => new Res.AssetManager();
        public PM.PackageManager PackageManager => new PM.PackageManager();
        public string PackageName => (string)Host.Xml("Properties/AndroidManifest.xml").Attribute("package");
        public virtual void StartActivity(Intent intent) => Host.Start(intent, null, -1);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        /// <summary>
        /// The mode is ignored: File.Create always truncates, so Append starts the file over here,
        /// unlike Android, which adds to the end.
        /// </summary>
        public Stream OpenFileOutput(string name, FileCreationMode mode) => File.Create(Path.Combine(Host.FilesDir, name));
    }

    public class Intent : Java.Lang.Object
    {
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Type Component { get; }
        public Android.OS.Bundle Extras { get; private set; }

        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, string value) => Put(name, value);

        Intent Put(string name, object value)
        {
            Extras = Extras ?? new Android.OS.Bundle();
            Extras.Values[name] = value;
            return this;
        }
    }

    public interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public class DialogClickEventArgs : EventArgs { }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public enum PackageInfoFlags { Activities = 1 }

    public class PackageInfo
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class PackageManager
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        /// <summary>Reads versionName and versionCode from the app's manifest.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var manifest = Host.Xml("Properties/AndroidManifest.xml");
            return new PackageInfo
            {
                VersionName = (string)manifest.Attribute(android + "versionName"),
                VersionCode = (int)manifest.Attribute(android + "versionCode")
            };
        }
    }
}

namespace Android.Content.Res
{
    public class Configuration { }

    public class Resources
    {
        public Android.Graphics.Color GetColor(int id) => Android.Graphics.Color.ParseColor(Host.Value("color", Host.Name("Color", id)));
    }

    public class AssetManager
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(Host.AppDir, "Assets", fileName));
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { Lollipop = 21, M = 23 }

    public class Bundle
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        /// <summary>
        /// A value of another type throws InvalidCastException here, unlike Android, which logs and
        /// returns the default.
        /// </summary>
        public int GetInt(string key) => Values.TryGetValue(key, out var value) ? (int)value : 0;
        public bool GetBoolean(string key) => Values.TryGetValue(key, out var value) && (bool)value;
        public string GetString(string key) => Values.TryGetValue(key, out var value) ? (string)value : null;
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at M (23), whatever the device.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
            public static string Sdk => ((int)SdkInt).ToString();
        }
    }
}

namespace Android.Graphics
{
    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2 }

    public struct Color
    {
        public Color(int r, int g, int b, int a = 255)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
        public static Color White => new Color(255, 255, 255);
        public static Color Black => new Color(0, 0, 0);

        public static Color ParseColor(string hex)
        {
            // Only hex strings are read here, unlike Android, which also accepts color names such
            // as "red".
            var argb = Convert.ToUInt32(hex.TrimStart('#'), 16) | (hex.Length == 7 ? 0xFF000000 : 0);
            return new Color((int)(argb >> 16 & 255), (int)(argb >> 8 & 255), (int)(argb & 255), (int)(argb >> 24));
        }

        public override string ToString() => $"#{R:X2}{G:X2}{B:X2}";
    }

    public class Typeface
    {
        public static Typeface Default { get; } = new Typeface();
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
