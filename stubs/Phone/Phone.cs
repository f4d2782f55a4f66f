// Stand-in for the phone: it starts the MainLauncher activity as Android does, runs the main
// thread, prints the page shown and every alert, and carries out the typed commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Solmenix.Phone
{
    public class Phone
    {
        readonly StringBuilder output = new StringBuilder();
        Page shownPage;

        /// <summary>Starts the app: the activity marked MainLauncher, created on this thread, which becomes the main thread.</summary>
        public Phone()
        {
            Console.SetOut(new Recorder(Console.Out, output));
            // The app's own files (its Personal folder) live in the phone's storage, as on Android.
            System.Environment.SetEnvironmentVariable("SOLMENIX_PHONE_HOME", Android.OS.Environment.PhoneRoot);
            System.Environment.SetEnvironmentVariable("HOME", Directory.CreateDirectory(Path.Combine(Android.OS.Environment.PhoneRoot, "files")).FullName);
            Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.DoNotVerify));
            Looper.PrepareMainLooper();
            var launcher = typeof(Solmenix.Droid.MainActivity).Assembly.GetTypes()
                .Single(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
            Activity = (FormsAppCompatActivity)Activator.CreateInstance(launcher);
            Activity.PerformCreate(null);
            Pump();
        }

        public FormsAppCompatActivity Activity { get; }

        /// <summary>Everything printed since the phone started.</summary>
        public string Output => output.ToString();

        /// <summary>The pages on screen: a menu page's menu, then the page shown.</summary>
        public IEnumerable<Page> ShownPages
        {
            get
            {
                Page page = Activity.Platform.Application.MainPage;
                while (true)
                {
                    if (page is NavigationPage nav)
                        page = nav.CurrentPage;
                    else if (page is MasterDetailPage md)
                    {
                        yield return md.Master;
                        page = md.Detail;
                    }
                    else
                        break;
                }
                yield return page;
            }
        }

        /// <summary>Runs what the main thread has queued until it is idle, then for ms more.</summary>
        public void Pump(int ms = 0)
        {
            var until = DateTime.Now.AddMilliseconds(ms);
            while (true)
            {
                var left = until - DateTime.Now;
                if (!Looper.MainLooper.RunNext(left > TimeSpan.Zero ? left : TimeSpan.Zero) && !Settle())
                    break;
            }
            var page = ShownPages.Last();
            if (page != shownPage)
            {
                shownPage = page;
                Console.WriteLine("PAGE {0}{1}", page.GetType().Name, string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\"");
            }
        }

        /// <summary>Gives work started on other threads a moment to post back.</summary>
        static bool Settle() => Looper.MainLooper.RunNext(TimeSpan.FromMilliseconds(50));

        /// <summary>Pumps until text is printed after what was printed before, or the time runs out.</summary>
        public bool WaitFor(string text, int ms = 20000)
        {
            int from = output.Length;
            var until = DateTime.Now.AddMilliseconds(ms);
            while (output.ToString(from, output.Length - from).IndexOf(text, StringComparison.Ordinal) < 0)
            {
                if (DateTime.Now > until)
                    return false;
                Settle();
            }
            Pump();
            return true;
        }

        /// <summary>Carries out one typed command; false for quit.</summary>
        public bool Do(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            string rest(int from) => string.Join(" ", words.Skip(from));
            try
            {
                switch (words[0])
                {
                    case "quit":
                        return false;
                    case "show":
                        Show();
                        break;
                    case "type":
                        // Sets the whole text in one step, where typing on a phone changes the
                        // entry one key at a time.
                        Input(words[1]).Text = rest(2);
                        break;
                    case "enter":
                        Input(words[1]).SendCompleted();
                        break;
                    case "tap":
                        Tap(rest(1));
                        break;
                    case "pick":
                        Pick(string.Join(" ", words.Skip(1).Take(words.Length - 2)), int.Parse(words[words.Length - 1]));
                        break;
                    case "touch":
                        Touch(float.Parse(words[1]), float.Parse(words[2]));
                        break;
                    case "tilt":
                        ((DeviceMotion.Plugin.Accelerometer)DeviceMotion.Plugin.CrossDeviceMotion.Current).Tilt(double.Parse(words[1]), double.Parse(words[2]));
                        break;
                    case "wait":
                        Pump(int.Parse(words[1]));
                        break;
                    default:
                        Console.WriteLine("commands: show, type NAME TEXT, enter NAME, tap NAME, pick NAME N, touch X Y, tilt X Y, wait MS, quit");
                        break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
            {
                Console.WriteLine("? " + e.Message);
            }
            Pump();
            return true;
        }

        /// <summary>Every element on screen with the name the page gives it (its x:Name or field), if any.</summary>
        IEnumerable<(string name, Element element)> Elements()
        {
            var root = Activity.Platform.Application.MainPage;
            var names = new Dictionary<Element, string>();
            foreach (var owner in new Element[] { root }.Concat(root.Descendants()))
                foreach (var field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(owner) is Element e && !names.ContainsKey(e))
                        names[e] = field.Name.Replace("k__BackingField", "").Trim('<', '>');
            foreach (var page in ShownPages)
                foreach (var element in new Element[] { page }.Concat(page.Descendants()))
                    yield return (names.TryGetValue(element, out var n) ? n : null, element);
        }

        static bool OnScreen(Element e)
        {
            for (; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsVisible)
                    return false;
            return true;
        }

        static string TextOf(Element e) => e switch
        {
            Button b => b.Text,
            Label l => l.Text,
            Entry en => en.Text,
            Page p => p.Title,
            _ => null,
        };

        /// <summary>The element on screen with that name, or else with that text.</summary>
        public Element Find(string name)
        {
            var all = Elements().Where(x => OnScreen(x.element)).ToList();
            return all.FirstOrDefault(x => x.name == name).element
                ?? all.FirstOrDefault(x => TextOf(x.element) == name).element
                ?? throw new ArgumentException("nothing on screen is called " + name);
        }

        Entry Input(string name)
        {
            var e = Find(name);
            return e as Entry ?? e.Descendants().OfType<Entry>().FirstOrDefault() ?? throw new ArgumentException(name + " takes no text");
        }

        void Tap(string name)
        {
            var e = Find(name);
            var button = e as Button ?? throw new ArgumentException(name + " is not a button");
            if (!button.IsEnabled)
                Console.WriteLine(name + " is disabled");
            else
                button.SendClicked();
        }

        void Pick(string name, int n)
        {
            var e = Find(name);
            var list = e as ListView ?? e.Descendants().OfType<ListView>().FirstOrDefault(OnScreen) ?? throw new ArgumentException(name + " shows no list");
            var items = (list.ItemsSource ?? new object[0]).Cast<object>().ToList();
            if (n < 1 || n > items.Count)
                throw new ArgumentException(name + " has " + items.Count + " items");
            list.NotifyRowTapped(n - 1, null);
        }

        void Touch(float x, float y)
        {
            // Only a Down event is dispatched, never the Up that ends a real touch on Android;
            // renderers are tried from the last element found back to the first until one takes
            // it.
            var ev = Android.Views.MotionEvent.Obtain(0, 0, Android.Views.MotionEventActions.Down, x, y, 0);
            var target = Elements().Select(x => Activity.Platform.GetRenderer(x.element)).Where(r => r != null && OnScreen(r.Element))
                .Reverse().FirstOrDefault(r => r.View.DispatchTouchEvent(ev));
            if (target == null)
                Console.WriteLine("nothing there takes touches");
        }

        /// <summary>Texts the cell of each item shows.</summary>
        static IEnumerable<string> Items(ListView list)
        {
            foreach (var item in (list.ItemsSource ?? new object[0]).Cast<object>())
            {
                var cell = list.ItemTemplate?.CreateContent() as Cell ?? new TextCell { Text = item.ToString() };
                cell.BindingContext = item;
                yield return cell is TextCell t ? t.Text
                    : string.Join(" | ", ((ViewCell)cell).View.Descendants().OfType<Label>().Select(l => l.Text));
            }
        }

        void Show()
        {
            var bar = Activity.ActionBar.Background;
            Console.WriteLine("action bar: " + (bar == null ? "(none)" : bar.Name));
            foreach (var (name, element) in Elements())
            {
                if (element is Page page)
                {
                    if (ShownPages.Contains(page))
                        Console.WriteLine("page {0} \"{1}\"", page.GetType().Name, page.Title);
                    continue;
                }
                if (!(element is View v) || name == null && !(element is Button || element is Label || element is Entry || element is ListView))
                    continue;
                var text = TextOf(element);
                var hint = element is Entry en && string.IsNullOrEmpty(en.Text) ? en.Placeholder : null;
                Console.WriteLine("  {0} {1}{2}{3}{4}{5}", name ?? "-", element.GetType().Name,
                    text == null ? "" : " \"" + text + "\"", hint == null ? "" : " (" + hint + ")",
                    v.IsEnabled ? "" : " disabled", OnScreen(element) ? "" : " hidden");
                if (element is BoxView box)
                    Console.WriteLine("      {0} x {1} at {2}, {3}", box.WidthRequest, box.HeightRequest, box.Margin.Left, box.Margin.Top);
                if (element is ListView list && OnScreen(list))
                {
                    int i = 1;
                    foreach (var item in Items(list))
                        Console.WriteLine("      {0}. {1}", i++, item);
                }
            }
        }

        /// <summary>Writes through to the console and keeps a copy.</summary>
        class Recorder : TextWriter
        {
            readonly TextWriter inner;
            readonly StringBuilder copy;

            public Recorder(TextWriter inner, StringBuilder copy)
            {
                this.inner = inner is Recorder r ? r.inner : inner;
                this.copy = copy;
            }

            public override Encoding Encoding => inner.Encoding;

            public override void Write(char value)
            {
                lock (copy)
                    copy.Append(value);
                inner.Write(value);
            }

            public override void Write(string value)
            {
                lock (copy)
                    copy.Append(value);
                inner.Write(value);
            }
        }
    }
}
