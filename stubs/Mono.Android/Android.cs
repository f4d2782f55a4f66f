// Stand-in for the parts of Mono.Android and Android.Support that src/ uses: activities, views,
// resources, the main thread's looper and external storage, run headless.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Android.Runtime
{
    /// <summary>Names the app's generated Resource class, as Resource.designer.cs declares it.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.Media
{
    /// <summary>The sound the camera plays when it takes a picture with its shutter sound on.</summary>
    public class MediaActionSound
    {
        public const int ShutterClick = 0;

        /// <summary>
        /// Only writes a line to the console, whatever soundName is given; Android's
        /// MediaActionSound plays the sound.
        /// </summary>
        public void Play(int soundName) => Console.WriteLine("(shutter click)");
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    /// <summary>The main thread's message queue: whatever is posted runs on the thread that loops it.</summary>
    public sealed class Looper
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        Looper(Thread thread) { Thread = thread; }

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; }

        /// <summary>
        /// Replaces any main looper already set, whereas Android's prepareMainLooper throws when
        /// the main looper has already been prepared.
        /// </summary>
        public static void PrepareMainLooper() => MainLooper = new Looper(Thread.CurrentThread);

        public void Post(Action action) => queue.Add(action);

        /// <summary>Runs the next message, waiting for one up to timeout; false when none came.</summary>
        public bool RunNext(TimeSpan timeout)
        {
            if (!queue.TryTake(out var action, timeout))
                return false;
            action();
            return true;
        }
    }

    public static class Environment
    {
        /// <summary>The phone's storage: a folder under $HOME (or SOLMENIX_PHONE_HOME).</summary>
        public static string PhoneRoot =>
            System.Environment.GetEnvironmentVariable("SOLMENIX_PHONE_HOME")
            ?? System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("HOME") ?? ".", ".solmenix-phone");

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.Combine(PhoneRoot, "sdcard"));

        public static Java.IO.File DataDirectory => new Java.IO.File("/data");

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(ExternalStorageDirectory, type);
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        /// <summary>A 360 x 640 dp screen at density 3.</summary>
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3 };

        /// <summary>The entry name of a resource id, read from the app's Resource class.</summary>
        public string GetResourceEntryName(int id)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var designer in assembly.GetCustomAttributes<Android.Runtime.ResourceDesignerAttribute>())
                    foreach (var kind in assembly.GetType(designer.FullName)?.GetNestedTypes() ?? Type.EmptyTypes)
                        foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                            if (field.IsLiteral && (int)field.GetRawConstantValue() == id)
                                return field.Name;
            throw new Android.Content.Res.NotFoundException("Resource ID #0x" + id.ToString("x"));
        }
    }

    public class NotFoundException : Java.Lang.RuntimeException
    {
        public NotFoundException(string message) : base(message) { }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Drawable(string name) { Name = name; }

        /// <summary>The resource entry it was loaded from.</summary>
        public string Name { get; }

        public override string ToString() => Name;
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// Returns a Drawable that holds only the entry name found for the id, while Android's
        /// ContextCompat loads the image itself.
        /// </summary>
        public static Android.Graphics.Drawables.Drawable GetDrawable(Android.Content.Context context, int id)
            => new Android.Graphics.Drawables.Drawable(context.Resources.GetResourceEntryName(id));
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class ActionBar : Java.Lang.Object
    {
        public Android.Graphics.Drawables.Drawable Background { get; private set; }

        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) => Background = d;
    }

    public class Activity : Android.Content.Context
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        /// <summary>The theme's action bar.</summary>
        public ActionBar ActionBar { get; } = new ActionBar();

        /// <summary>
        /// Only records the feature and always returns true, whereas Android throws when a feature
        /// is requested after the content has been set.
        /// </summary>
        public bool RequestWindowFeature(Android.Views.WindowFeatures featureId)
        {
            Window.Features.Add(featureId);
            return true;
        }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        /// <summary>What the system calls to start the activity.</summary>
        public void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }
}

namespace Android.Views
{
    public enum WindowFeatures
    {
        ActionBarOverlay = 9,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
    }

    public class Window
    {
        public HashSet<WindowFeatures> Features { get; } = new HashSet<WindowFeatures>();
        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
    }

    public class MotionEvent : Java.Lang.Object
    {
        float x, y;

        public MotionEventActions Action { get; private set; }

        /// <summary>
        /// downTime, eventTime and metaState are ignored here, unlike Android, whose events keep
        /// them.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent { Action = action, x = x, y = y };

        public float GetX() => x;
        public float GetY() => y;
    }

    public class View : Java.Lang.Object
    {
        readonly List<View> children = new List<View>();

        public View(Android.Content.Context context) { Context = context; }

        public Android.Content.Context Context { get; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public bool IsAttachedToWindow { get; private set; }

        public void AddView(View child)
        {
            children.Add(child);
            if (IsAttachedToWindow)
                child.DispatchAttachedToWindow();
        }

        public void Layout(int l, int t, int r, int b)
        {
            // Here changed compares only width and height, so a move that keeps the size gives
            // false; Android also compares the position.
            bool changed = Width != r - l || Height != b - t;
            Width = r - l;
            Height = b - t;
            OnLayout(changed, l, t, r, b);
        }

        /// <summary>
        /// Lays each child over the whole of this view, whereas Android's View.onLayout does
        /// nothing and each ViewGroup places its own children.
        /// </summary>
        protected virtual void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (var child in children)
                child.Layout(0, 0, r - l, b - t);
        }

        public void DispatchAttachedToWindow()
        {
            if (IsAttachedToWindow || IsDisposed)
                return;
            IsAttachedToWindow = true;
            OnAttachedToWindow();
            foreach (var child in children.ToList())
                child.DispatchAttachedToWindow();
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        /// <summary>
        /// Offers the touch to every child in order, wherever the touch falls, until one takes it;
        /// Android's ViewGroup offers it only to children under the touch point, topmost first.
        /// </summary>
        public bool DispatchTouchEvent(MotionEvent e) => children.Any(c => c.DispatchTouchEvent(e)) || OnTouchEvent(e);

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        protected override void Dispose(bool disposing)
        {
            foreach (var child in children)
                child.Dispose();
        }
    }

    public interface ISurfaceHolder
    {
        void AddCallback(ISurfaceHolderCallback callback);
    }

    public interface ISurfaceHolderCallback
    {
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    /// <summary>Its surface is created, then sized, once it is attached; destroyed when disposed.</summary>
    public class SurfaceView : View
    {
        readonly SurfaceHolder holder = new SurfaceHolder();

        public SurfaceView(Android.Content.Context context) : base(context) { }

        public ISurfaceHolder Holder => holder;

        protected override void OnAttachedToWindow()
        {
            foreach (var callback in holder.Callbacks.ToList())
            {
                // Both calls come at once as the view is attached, with its current size; on
                // Android the surface is created and sized later, not within onAttachedToWindow.
                callback.SurfaceCreated(holder);
                callback.SurfaceChanged(holder, Android.Graphics.Format.Rgba8888, Width, Height);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (IsAttachedToWindow)
                foreach (var callback in holder.Callbacks.ToList())
                    callback.SurfaceDestroyed(holder);
            base.Dispose(disposing);
        }

        class SurfaceHolder : ISurfaceHolder
        {
            public readonly List<ISurfaceHolderCallback> Callbacks = new List<ISurfaceHolderCallback>();

            public void AddCallback(ISurfaceHolderCallback callback) => Callbacks.Add(callback);
        }
    }
}

namespace Android.Widget
{
    public class EditText : Android.Views.View
    {
        public EditText(Android.Content.Context context) : base(context) { }

        public string Text { get; set; }
    }
}
