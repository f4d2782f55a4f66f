// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, the activity that shows the app, and the
// renderers, run headless on a 360 x 640 screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo(activity);
            // The idiom is fixed to Phone here, whereas Xamarin.Forms on Android picks Tablet when
            // the screen's short side is at least 600 dp.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// Returns an empty dictionary, so there are no device text styles, which Xamarin.Forms
            /// on Android supplies.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class AndroidDeviceInfo : DeviceInfo
        {
            readonly Android.Util.DisplayMetrics metrics;

            public AndroidDeviceInfo(Context context) { metrics = context.Resources.DisplayMetrics; }

            public override Size PixelScreenSize => new Size(metrics.WidthPixels, metrics.HeightPixels);
            public override Size ScaledScreenSize => new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);
            public override double ScalingFactor => metrics.Density;
        }

        class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != Looper.MainLooper.Thread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light here, whatever the system's night mode, unlike Xamarin.Forms on
            /// Android.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

            public Ticker CreateTicker() => new FrameTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            public string GetMD5Hash(string input) => GetHash(input);

            /// <summary>Android's text sizes, in dp.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 14,
                NamedSize.Medium => 17,
                NamedSize.Large => 22,
                NamedSize.Body => 16,
                NamedSize.Header => 96,
                NamedSize.Title => 24,
                NamedSize.Subtitle => 16,
                NamedSize.Caption => 12,
                _ => 14,
            };

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// Throws here, where Xamarin.Forms gives the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            /// <summary>
            /// Only prints the address, where Android would open it in another app.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine("open " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Looper.MainLooper.Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            public void QuitApplication() => System.Environment.Exit(0);

            /// <summary>Text takes 0.6 of its font size a letter and 1.5 in height, plus padding.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                (string text, double fontSize) = view switch
                {
                    Label l => (l.Text, l.FontSize),
                    Button b => (b.Text, b.FontSize),
                    Entry e => (string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text, e.FontSize),
                    _ => (null, 0),
                };
                // Xamarin.Forms measures the native view; this stub estimates from the text
                // instead. For example, an Entry with text "Hola" at font size 14 gives 4 × 14 ×
                // 0.6 + 16 = 49.6 wide by 14 × 1.5 + 16 = 37 high, and a view with no text gives
                // 40 by 40.
                var size = text == null ? new Size(40, 40) : new Size(text.Length * fontSize * 0.6 + 16, fontSize * 1.5 + 16);
                return new SizeRequest(new Size(Math.Min(size.Width, widthConstraint), Math.Min(size.Height, heightConstraint)));
            }
        }

        class FrameTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => Looper.MainLooper.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    public class VisualElementRenderer<TElement> : global::Android.Views.View, IVisualElementRenderer where TElement : VisualElement
    {
        public VisualElementRenderer(Context context) : base(context) { }

        public VisualElementRenderer() : base(Forms.Context) { }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public global::Android.Views.View View => this;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        public ViewRenderer(Context context) : base(context) { }

        public ViewRenderer() { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context) { }

        public PageRenderer() { }
    }

    /// <summary>Gives the Entry a native EditText that follows its text.</summary>
    public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
    {
        public EntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                SetNativeControl(new global::Android.Widget.EditText(Context));
            if (e.NewElement != null)
            {
                Control.Text = e.NewElement.Text;
                // Only the Entry's changes reach the EditText, and text set on the EditText is not
                // copied back, unlike the Xamarin.Forms renderer.
                e.NewElement.TextChanged += (s, a) => Control.Text = a.NewTextValue;
            }
        }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        public Platform Platform { get; private set; }

        protected void LoadApplication(Application application)
        {
            Platform = new Platform(this, application);
        }
    }

    /// <summary>
    /// Shows the application's MainPage: each element that enters the shown tree is enabled, and gets
    /// its registered renderer at once; a renderer leaving the tree is disposed. Layout runs as a
    /// traversal on the main thread after the layout work already queued, and attaches new renderers.
    /// </summary>
    public class Platform
    {
        public static readonly Rectangle Screen = new Rectangle(0, 0, 360, 640);

        static Platform current;
        readonly Context context;
        readonly Dictionary<Element, IVisualElementRenderer> renderers = new Dictionary<Element, IVisualElementRenderer>();
        bool traversalScheduled;

        public Platform(Context context, Application application)
        {
            this.context = context;
            Application = application;
            if (current != null)
                MessagingCenter.Unsubscribe<Page, AlertArguments>(current, Page.AlertSignalName);
            current = this;
            // Each alert is printed and answered false at once with no dialog, so DisplayAlert
            // returns false here as if it had been cancelled.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine("ALERT {0}: {1} [{2}]", alert.Title, alert.Message, alert.Cancel ?? alert.Accept);
                alert.SetResult(false);
            });
            var root = application.MainPage;
            root.DescendantAdded += (s, e) => Enter(e.Element);
            root.DescendantRemoved += (s, e) => Leave(e.Element);
            Enter(root);
            foreach (var element in root.Descendants())
                Enter(element);
        }

        public Application Application { get; }

        public IVisualElementRenderer GetRenderer(Element element) => renderers.TryGetValue(element, out var r) ? r : null;

        void Enter(Element element)
        {
            if (!(element is VisualElement visual))
                return;
            visual.IsPlatformEnabled = true;
            var type = Registrar.Registered.GetHandlerTypeForObject(visual);
            if (type != null && !renderers.ContainsKey(visual) && typeof(IVisualElementRenderer).IsAssignableFrom(type))
            {
                var renderer = (IVisualElementRenderer)(type.GetConstructor(new[] { typeof(Context) }) != null
                    ? Activator.CreateInstance(type, context)
                    : Activator.CreateInstance(type));
                renderers[visual] = renderer;
                renderer.SetElement(visual);
            }
            ScheduleTraversal();
        }

        void Leave(Element element)
        {
            if (renderers.Remove(element, out var renderer))
                renderer.Dispose();
        }

        void ScheduleTraversal()
        {
            if (traversalScheduled)
                return;
            traversalScheduled = true;
            Looper.MainLooper.Post(() => Looper.MainLooper.Post(Traverse));
        }

        /// <summary>Lays out the root on the screen, then each renderer to its element's bounds in pixels.</summary>
        void Traverse()
        {
            traversalScheduled = false;
            var root = Application.MainPage;
            foreach (var flyout in root.Descendants().OfType<IMasterDetailPageController>())
            {
                flyout.MasterBounds = new Rectangle(0, 0, Screen.Width * 0.8, Screen.Height);
                flyout.DetailBounds = Screen;
            }
            root.Layout(Screen);
            root.ForceLayout();
            float density = context.Resources.DisplayMetrics.Density;
            foreach (var pair in renderers.ToList())
            {
                var b = ((VisualElement)pair.Key).Bounds;
                pair.Value.View.Layout((int)(b.X * density), (int)(b.Y * density), (int)((b.X + b.Width) * density), (int)((b.Y + b.Height) * density));
                pair.Value.View.DispatchAttachedToWindow();
            }
        }
    }
}
