// Stand-in of the Android device: the phone that runs MDash in-process. It launches an activity
// through its lifecycle and plays the user's and the system's part, one command at a time; the
// console program and the tests both drive it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.StandIn;
using Android.Views;
using Android.Widget;
using SkiaSharp;

namespace MDash.Device
{
    public sealed class Phone
    {
        /// <summary>How long the UI queue runs after each command.</summary>
        public int SettleMs = 100;

        readonly StringBuilder printed = new StringBuilder();
        readonly Action<string> forward;

        /// <param name="forward">Also receives every printed line (the console program passes Console.WriteLine).</param>
        public Phone(int width = 1280, int height = 800, Action<string> forward = null)
        {
            this.forward = forward;
            DeviceHost.ScreenWidth = width;
            DeviceHost.ScreenHeight = height;
            App = Assembly.Load("FenleLin.MDash");
            DeviceHost.ResourceClass ??= Types(App).FirstOrDefault(t => t.FullName == "Resource");
            DeviceHost.Output = Print;
        }

        /// <summary>The app's assembly.</summary>
        public Assembly App { get; }

        /// <summary>The activity marked [Activity(MainLauncher = true)].</summary>
        public Type MainLauncher => Types(App).FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        public Activity CurrentActivity => DeviceHost.CurrentActivity;

        void Print(string line)
        {
            lock (printed)
            {
                printed.Append(line).Append('\n');
            }
            forward?.Invoke(line);
        }

        static IEnumerable<Type> Types(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>Launches the activity (default: the main launcher) as the launcher would; returns what was printed.</summary>
        public string Launch(Type activity = null) => Capture(() => DeviceHost.LaunchActivity(activity ?? MainLauncher));

        /// <summary>Runs one device command (listed in Program.cs); returns what was printed meanwhile.</summary>
        public string Run(string command) => Capture(() => Execute(command.Trim()));

        string Capture(Action action)
        {
            int start;
            lock (printed)
            {
                start = printed.Length;
            }
            DeviceHost.BindUiThread();
            DeviceHost.RunGuarded(action);
            DeviceHost.RunUi(SettleMs);
            lock (printed)
            {
                return printed.ToString(start, printed.Length - start);
            }
        }

        void Execute(string line)
        {
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return;
            }
            var args = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            string cmd = args[0].ToLowerInvariant();
            string rest = line.Substring(args[0].Length).Trim();
            float F(int i) => float.Parse(args[i], System.Globalization.CultureInfo.InvariantCulture);
            DeviceHost.LayoutWindows();
            switch (cmd)
            {
                case "tap":
                case "long":
                    Touch(F(1), F(2), cmd == "long");
                    break;
                case "swipe":
                    DeviceHost.TopWindow?.Root.Swipe(F(1), F(2), F(3), F(4));
                    break;
                case "click":
                    Click(rest);
                    break;
                case "type":
                    TypeText(rest);
                    break;
                case "select":
                    Select(rest);
                    break;
                case "dump":
                    Dump();
                    break;
                case "shot":
                    Shot(rest);
                    break;
                case "wait":
                    DeviceHost.RunUi(int.Parse(args[1]));
                    break;
                case "rotate":
                    DeviceHost.Rotate(args[1].StartsWith("land", StringComparison.OrdinalIgnoreCase));
                    break;
                case "back":
                    DeviceHost.Back();
                    break;
                case "pick":
                    if (!DeviceHost.Pick(rest))
                    {
                        Print("pick: no document was asked for");
                    }
                    break;
                case "broadcast":
                    DeviceHost.SendBroadcast(new Intent(rest));
                    break;
                case "start":
                    Start(rest);
                    break;
                case "watch":
                    DeviceHost.WatchMessage(args[1], rest.Substring(args[1].Length).Trim().Trim('"'));
                    break;
                case "watches":
                    DeviceHost.SetWatchNodes(int.Parse(args[1]));
                    break;
                case "gps":
                    DeviceHost.Gps(double.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var kmh) ? kmh : (double?)null);
                    break;
                case "quit":
                    DeviceHost.Quit();
                    break;
                default:
                    Print("unknown command: " + cmd);
                    break;
            }
        }

        /// <summary>A press on the top window; outside a dialog it cancels the dialog, as a touch outside does.</summary>
        void Touch(float x, float y, bool hold)
        {
            var w = DeviceHost.TopWindow;
            var root = w?.Root;
            if (root == null)
            {
                return;
            }
            if (x < root.Left || y < root.Top || x >= root.Right || y >= root.Bottom)
            {
                if (w.Owner is Dialog d && d.Cancelable)
                {
                    d.Cancel();
                }
                return;
            }
            if (hold)
            {
                root.LongPress(x, y);
            }
            else
            {
                root.Tap(x, y);
            }
        }

        /// <summary>The first visible view of the top window that matches "#idName" or the text test.</summary>
        static View Find(string selector, Func<View, string> text)
        {
            var root = DeviceHost.TopWindow?.Root;
            if (root == null || selector.Length == 0)
            {
                return null;
            }
            var c = System.Globalization.CultureInfo.InvariantCulture;
            if (selector.StartsWith("@") && selector.Substring(1).Split(',') is { Length: 2 } xy)
            {
                // "@X,Y": the view under that point, for a field with neither id nor hint.
                return float.TryParse(xy[0], System.Globalization.NumberStyles.Float, c, out float x) && float.TryParse(xy[1], System.Globalization.NumberStyles.Float, c, out float y)
                    ? root.FindViewAt(x, y) : null;
            }
            if (selector.StartsWith("#"))
            {
                int id = IdOf(selector.Substring(1));
                return id == 0 ? null : root.FindViewWhere(v => v.Id == id);
            }
            return root.FindViewWhere(v => text(v) == selector)
                ?? root.FindViewWhere(v => string.Equals(text(v), selector, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Splits "SELECTOR VALUE" where the selector may hold spaces: the longest selector that finds a view wins.</summary>
        static (View view, string value) FindWithValue(string rest, Func<View, string> text)
        {
            var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A selector alone (n == words.Length) types an empty text.
            for (int n = words.Length - (words.Length > 1 ? 1 : 0); n >= 1; n--)
            {
                var v = Find(string.Join(" ", words.Take(n)), text);
                if (v != null)
                {
                    return (v, string.Join(" ", words.Skip(n)));
                }
            }
            return (null, null);
        }

        static int IdOf(string name)
        {
            var f = DeviceHost.ResourceClass?.GetNestedType("Id")?.GetField(name, BindingFlags.Public | BindingFlags.Static);
            return f == null ? 0 : (int)f.GetValue(null);
        }

        void Click(string selector)
        {
            var v = Find(selector, x => (x as TextView)?.Text);
            if (v == null)
            {
                Print("click: no view " + selector);
                return;
            }
            // A check box or radio button has changed in PerformClick already, with or without a listener.
            if (!v.PerformClick() && !(v is Android.Widget.CompoundButton))
            {
                // No click listener: touch the middle of the view, as a finger would.
                var loc = new int[2];
                v.GetLocationOnScreen(loc);
                DeviceHost.TopWindow.Root.Tap(loc[0] + v.Width / 2f, loc[1] + v.Height / 2f);
            }
        }

        void TypeText(string rest)
        {
            var (v, text) = FindWithValue(rest, x => (x as EditText)?.Hint);
            if (v is TextView t)
            {
                t.Text = text;
            }
            else
            {
                Print("type: no text field in " + rest);
            }
        }

        void Select(string rest)
        {
            var (v, index) = FindWithValue(rest, x => (x as Spinner)?.Prompt);
            if (v is Spinner s && int.TryParse(index, out int i))
            {
                s.SetSelection(i);
            }
            else
            {
                Print("select: no spinner in " + rest);
            }
        }

        void Dump()
        {
            var w = DeviceHost.TopWindow;
            if (w?.Root == null)
            {
                Print("dump: no window");
                return;
            }
            Print("WINDOW " + w.Owner?.GetType().Name);
            Print(w.Root.Dump().TrimEnd('\n'));
        }

        /// <summary>Draws the window stack (DeviceHost.DrawScreen) and saves it as PNG.</summary>
        public void Shot(string file)
        {
            using var bitmap = new SKBitmap(DeviceHost.ScreenWidth, DeviceHost.ScreenHeight);
            using (var sk = new SKCanvas(bitmap))
            {
                DeviceHost.DrawScreen(sk);
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(dir);
            using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
            File.WriteAllBytes(file, data.ToArray());
        }

        /// <summary>Starts an activity, service or broadcast receiver of the app by class name, as Android would.</summary>
        void Start(string name)
        {
            var ctx = Application.Context;
            if (DeviceHost.FindType(name, typeof(Activity)) is Type a)
            {
                DeviceHost.StartActivity(new Intent(ctx, a), -1, ctx);
            }
            else if (DeviceHost.FindType(name, typeof(Service)) is Type s)
            {
                DeviceHost.StartService(s);
            }
            else if (DeviceHost.FindType(name, typeof(BroadcastReceiver)) is Type r)
            {
                DeviceHost.StartReceiver(r, new Intent());
            }
            else
            {
                Print("start: no activity, service or receiver " + name);
            }
        }
    }
}
