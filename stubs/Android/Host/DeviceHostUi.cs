// Stand-in of the phone's UI side: the one UI thread with its message queue (Handler, Looper,
// RunOnUiThread, ValueAnimator post here), the window stack (activity content, dialogs, popups)
// and the activity stack. stubs/Device drives it.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace Android.StandIn
{
    public static partial class DeviceHost
    {
        #region UI thread and message queue

        sealed class Message
        {
            public long Due;
            public Action Action;
        }

        static readonly object queueLock = new object();
        static readonly List<Message> queue = new List<Message>();
        static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>The UI (main) thread; the device binds the thread that drives it.</summary>
        public static Thread UiThread { get; private set; }

        public static bool IsUiThread => UiThread == null || Thread.CurrentThread == UiThread;

        /// <summary>Milliseconds since the device started (the queue's clock, as SystemClock.UptimeMillis).</summary>
        public static long UptimeMillis => clock.ElapsedMilliseconds;

        /// <summary>Makes the calling thread the UI thread; awaits on it resume through the queue.</summary>
        public static void BindUiThread()
        {
            UiThread = Thread.CurrentThread;
            if (!(SynchronizationContext.Current is UiSynchronizationContext))
            {
                SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
            }
        }

        public static void Post(Action action) => PostDelayed(action, 0);

        public static void PostDelayed(Action action, long ms)
        {
            if (action == null)
            {
                return;
            }
            lock (queueLock)
            {
                var m = new Message { Due = clock.ElapsedMilliseconds + Math.Max(0, ms), Action = action };
                int i = queue.Count;
                while (i > 0 && (queue[i - 1].Due > m.Due))
                {
                    i--;
                }
                queue.Insert(i, m);
                Monitor.PulseAll(queueLock);
            }
        }

        /// <summary>Takes every waiting message that would run the given action off the queue.</summary>
        public static void RemoveCallbacks(Action action)
        {
            lock (queueLock)
            {
                queue.RemoveAll(m => m.Action == action);
            }
        }

        /// <summary>Runs due messages on the calling (UI) thread for ms of real time (0: only those due now).</summary>
        public static void RunUi(int ms)
        {
            if (UiThread != Thread.CurrentThread)
            {
                BindUiThread();
            }
            long end = clock.ElapsedMilliseconds + Math.Max(0, ms);
            while (true)
            {
                Message next = null;
                lock (queueLock)
                {
                    long now = clock.ElapsedMilliseconds;
                    if (queue.Count > 0 && queue[0].Due <= now)
                    {
                        next = queue[0];
                        queue.RemoveAt(0);
                    }
                    else if (now >= end)
                    {
                        return;
                    }
                    else
                    {
                        long wait = end - now;
                        if (queue.Count > 0)
                        {
                            wait = Math.Min(wait, queue[0].Due - now);
                        }
                        Monitor.Wait(queueLock, (int)Math.Max(1, wait));
                        continue;
                    }
                }
                RunGuarded(next.Action);
            }
        }

        /// <summary>Runs app code; an exception is printed (type, message, top of stack) and does not stop the device.</summary>
        public static void RunGuarded(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                ReportException(e);
            }
        }

        public static void ReportException(Exception e)
        {
            while ((e is System.Reflection.TargetInvocationException || e is AggregateException) && e.InnerException != null)
            {
                e = e.InnerException;
            }
            string top = e.StackTrace?.Split('\n')[0].Trim() ?? "";
            Output($"EXCEPTION: {e.GetType().FullName}: {e.Message} {top}");
        }

        sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => DeviceHost.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsUiThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    DeviceHost.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        #endregion

        #region Window stack

        /// <summary>One window on the screen: an activity's content, a dialog or a popup.</summary>
        public sealed class HostWindow
        {
            public View Root;
            public object Owner;
            /// <summary>Size, gravity and offsets of a floating window (a dialog's); null fills the screen.</summary>
            public Window Window;
            /// <summary>False for windows that take no input (a toast): taps, back and dump go to the one below.</summary>
            public bool Touchable = true;
        }

        static readonly List<HostWindow> windows = new List<HostWindow>();

        /// <summary>The windows bottom to top.</summary>
        public static IReadOnlyList<HostWindow> Windows => windows;

        /// <summary>The topmost window that takes input.</summary>
        public static HostWindow TopWindow => windows.FindLast(w => w.Touchable);

        /// <summary>Puts a window on top of the stack (or brings the owner's window up with the new root) and lays it out.</summary>
        public static HostWindow PushWindow(View root, object owner, Window window = null)
        {
            var w = FindWindow(owner);
            if (w != null)
            {
                windows.Remove(w);
            }
            else
            {
                w = new HostWindow { Owner = owner };
            }
            w.Root = root;
            w.Window = window;
            windows.Add(w);
            LayoutWindow(w);
            return w;
        }

        /// <summary>Sets the root of the owner's window where it stands (an activity's content), or adds it on top.</summary>
        public static HostWindow SetContentWindow(View root, object owner)
        {
            var w = FindWindow(owner);
            if (w == null)
            {
                w = new HostWindow { Owner = owner };
                windows.Add(w);
            }
            w.Root = root;
            LayoutWindow(w);
            return w;
        }

        public static void PopWindow(object owner)
        {
            var w = FindWindow(owner);
            if (w != null)
            {
                windows.Remove(w);
            }
        }

        public static HostWindow FindWindow(object owner)
        {
            for (int i = windows.Count - 1; i >= 0; i--)
            {
                if (ReferenceEquals(windows[i].Owner, owner))
                {
                    return windows[i];
                }
            }
            return null;
        }

        /// <summary>Lays out every window again (after a rotation or a change of size).</summary>
        public static void LayoutWindows()
        {
            foreach (var w in windows.ToArray())
            {
                LayoutWindow(w);
            }
        }

        /// <summary>A window without Window fills the screen; a floating one takes its Window's size (WrapContent:
        /// the content's, at least 65% of the width as a dialog), gravity (default centre) and X/Y offsets.</summary>
        public static void LayoutWindow(HostWindow w)
        {
            if (w?.Root == null)
            {
                return;
            }
            int sw = ScreenWidth, sh = ScreenHeight;
            var a = w.Window?.Attributes;
            if (a == null)
            {
                w.Root.LayoutRoot(0, 0, sw, sh);
                return;
            }
            int Spec(int size, int screen) => View.MeasureSpec.MakeMeasureSpec(size >= 0 ? Math.Min(size, screen) : screen,
                size == ViewGroup.LayoutParams.WrapContent ? MeasureSpecMode.AtMost : MeasureSpecMode.Exactly);
            int hs = Spec(a.Height, sh);
            w.Root.Measure(Spec(a.Width, sw), hs);
            int minWidth = sw * 65 / 100;
            if (a.Width == ViewGroup.LayoutParams.WrapContent && w.Root.MeasuredWidth < minWidth)
            {
                w.Root.Measure(View.MeasureSpec.MakeMeasureSpec(minWidth, MeasureSpecMode.Exactly), hs);
            }
            int width = w.Root.MeasuredWidth, height = w.Root.MeasuredHeight;
            // Gravity axes as in Android: 3 start (left, top), 5 end (right, bottom), else centred.
            int hg = (int)a.Gravity & 7, vg = ((int)a.Gravity >> 4) & 7;
            int x = hg == 3 ? a.X : hg == 5 ? sw - width - a.X : (sw - width) / 2 + a.X;
            int y = vg == 3 ? a.Y : vg == 5 ? sh - height - a.Y : (sh - height) / 2 + a.Y;
            w.Root.Layout(x, y, x + width, y + height);
        }

        #endregion

        #region Activities and services

        sealed class PendingPick
        {
            public Context Caller;
            public int RequestCode;
        }

        static readonly List<Activity> activities = new List<Activity>();
        static readonly List<Android.App.Service> services = new List<Android.App.Service>();
        static readonly List<PendingPick> picks = new List<PendingPick>();
        static readonly Dictionary<Activity, (Activity to, int code)> resultTo = new Dictionary<Activity, (Activity, int)>();
        static int startId;

        /// <summary>The activity stack, bottom to top.</summary>
        public static IReadOnlyList<Activity> Activities => activities;

        public static Activity CurrentActivity => activities.Count > 0 ? activities[activities.Count - 1] : null;

        /// <summary>Where StartActivity lands: an activity of the app is launched (through the queue, as on a
        /// phone), a document request waits for <see cref="Pick"/>, another package is printed as LAUNCH.</summary>
        public static void StartActivity(Intent intent, int requestCode, Context caller)
        {
            if (intent.Action == Intent.ActionChooser && intent.GetParcelableExtra(Intent.ExtraIntent) is Intent inner)
            {
                intent = inner;
            }
            string action = intent.Action;
            if (action == Intent.ActionOpenDocument || action == Intent.ActionCreateDocument || action == Intent.ActionGetContent)
            {
                picks.Add(new PendingPick { Caller = caller, RequestCode = requestCode });
                Output($"PICK? {action} {intent.Type}");
                return;
            }
            string package = intent.Package ?? intent.Component?.PackageName;
            if (package != null && package != Application.Context.PackageName)
            {
                Output("LAUNCH " + package);
                return;
            }
            var type = FindType(intent.Component?.ClassName, typeof(Activity));
            if (type != null)
            {
                Post(() => LaunchActivity(type, intent, caller as Activity, requestCode));
                return;
            }
            Output($"INTENT: {action} {intent.Data}".TrimEnd());
            if (requestCode >= 0 && caller is Activity a)
            {
                Post(() => a.PerformActivityResult(requestCode, Result.Canceled, null));
            }
        }

        /// <summary>Launches an activity through OnCreate, OnStart, OnResume; the one below pauses and stops.</summary>
        public static Activity LaunchActivity(Type type, Intent intent = null, Activity caller = null, int requestCode = -1)
        {
            var previous = CurrentActivity;
            if (previous != null)
            {
                RunGuarded(previous.PerformPause);
            }
            var a = (Activity)Activator.CreateInstance(type, true);
            a.Intent = intent ?? new Intent(Application.Context, type);
            activities.Add(a);
            if (caller != null && requestCode >= 0)
            {
                resultTo[a] = (caller, requestCode);
            }
            RunGuarded(() => a.PerformCreate(null));
            RunGuarded(a.PerformStart);
            RunGuarded(a.PerformResume);
            if (previous != null)
            {
                RunGuarded(previous.PerformStop);
            }
            return a;
        }

        public static void FinishActivity(Activity a)
        {
            int i = activities.IndexOf(a);
            if (i < 0)
            {
                return;
            }
            bool top = i == activities.Count - 1;
            if (top)
            {
                RunGuarded(a.PerformPause);
            }
            activities.RemoveAt(i);
            RemoveWindowsOf(a);
            if (resultTo.Remove(a, out var r) && activities.Contains(r.to))
            {
                RunGuarded(() => r.to.PerformActivityResult(r.code, Result.Canceled, null));
            }
            if (top && CurrentActivity is Activity below)
            {
                RunGuarded(below.PerformStart);
                RunGuarded(below.PerformResume);
            }
            if (top)
            {
                RunGuarded(a.PerformStop);
            }
            RunGuarded(a.PerformDestroy);
        }

        /// <summary>Destroys the activity and launches a new one of its class in its place.</summary>
        public static Activity RecreateActivity(Activity a)
        {
            int i = activities.IndexOf(a);
            if (i < 0)
            {
                return null;
            }
            bool top = i == activities.Count - 1;
            if (top)
            {
                RunGuarded(a.PerformPause);
                RunGuarded(a.PerformStop);
            }
            RunGuarded(a.PerformDestroy);
            RemoveWindowsOf(a);
            var n = (Activity)Activator.CreateInstance(a.GetType(), true);
            n.Intent = a.Intent;
            activities[i] = n;
            RunGuarded(() => n.PerformCreate(new Bundle()));
            if (top)
            {
                RunGuarded(n.PerformStart);
                RunGuarded(n.PerformResume);
            }
            return n;
        }

        static void RemoveWindowsOf(Activity a)
        {
            windows.RemoveAll(w => w.Owner == a || (w.Owner is Dialog d && d.Context == a));
        }

        /// <summary>The back key: cancels the newest document request (OnActivityResult(Canceled)), else the top
        /// dialog or popup, else goes to the top activity.</summary>
        public static void Back()
        {
            var top = TopWindow;
            if (picks.Count > 0)
            {
                Answer(picks.Count - 1, Result.Canceled, null);
            }
            else if (top?.Owner is Dialog d)
            {
                if (d.Cancelable)
                {
                    d.Cancel();
                }
            }
            else if (top != null && !(top.Owner is Activity) && top.Owner.GetType().GetMethod("Dismiss", Type.EmptyTypes) is var dismiss && dismiss != null)
            {
                dismiss.Invoke(top.Owner, null);
            }
            else
            {
                CurrentActivity?.OnBackPressed();
            }
        }

        /// <summary>Answers the oldest document request with a file; the asking activity gets OnActivityResult(Ok).</summary>
        public static bool Pick(string path)
        {
            if (picks.Count == 0)
            {
                return false;
            }
            Answer(0, Result.Ok, new Intent((string)null, Android.Net.Uri.Parse("file://" + System.IO.Path.GetFullPath(path))));
            return true;
        }

        // Takes the document request at index out of the queue; the asking activity gets OnActivityResult.
        static void Answer(int index, Result result, Intent data)
        {
            var p = picks[index];
            picks.RemoveAt(index);
            if (p.RequestCode >= 0 && p.Caller is Activity a)
            {
                Post(() => a.PerformActivityResult(p.RequestCode, result, data));
            }
        }

        public static void ApplyRequestedOrientation(ScreenOrientation o)
        {
            if (o == ScreenOrientation.Landscape || o == ScreenOrientation.ReverseLandscape)
            {
                Post(() => Rotate(true));
            }
            else if (o == ScreenOrientation.Portrait || o == ScreenOrientation.ReversePortrait)
            {
                Post(() => Rotate(false));
            }
        }

        /// <summary>Turns the screen; activities that declare orientation changes get OnConfigurationChanged, others are recreated.</summary>
        public static void Rotate(bool landscape)
        {
            if ((ScreenWidth > ScreenHeight) == landscape)
            {
                return;
            }
            (ScreenWidth, ScreenHeight) = (ScreenHeight, ScreenWidth);
            var config = Application.Context.Resources.Configuration;
            config.Orientation = landscape ? Orientation.Landscape : Orientation.Portrait;
            foreach (var a in activities.ToArray())
            {
                var attr = (ActivityAttribute)Attribute.GetCustomAttribute(a.GetType(), typeof(ActivityAttribute));
                if (attr != null && attr.ConfigurationChanges.HasFlag(ConfigChanges.Orientation))
                {
                    RunGuarded(() => a.OnConfigurationChanged(config));
                }
                else
                {
                    RecreateActivity(a);
                }
            }
            foreach (var w in windows.ToArray())
            {
                RunGuarded(() => w.Root?.DispatchConfigurationChanged(config));
            }
            LayoutWindows();
        }

        /// <summary>Leaving the app: the top activity pauses and stops.</summary>
        public static void Quit()
        {
            if (CurrentActivity is Activity a)
            {
                RunGuarded(a.PerformPause);
                RunGuarded(a.PerformStop);
            }
        }

        /// <summary>Starts a service (OnCreate the first time, then OnStartCommand).</summary>
        public static Android.App.Service StartService(Type type, Intent intent = null)
        {
            var s = services.Find(x => x.GetType() == type);
            if (s == null)
            {
                s = (Android.App.Service)Activator.CreateInstance(type, true);
                services.Add(s);
                RunGuarded(s.OnCreate);
            }
            intent ??= new Intent(Application.Context, type);
            RunGuarded(() => s.OnStartCommand(intent, 0, ++startId));
            return s;
        }

        /// <summary>A non-abstract type of the app assignable to baseType, by full name, short name or manifest name.</summary>
        public static Type FindType(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string shortName = name.Substring(name.LastIndexOf('.') + 1);
            Type byShortName = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm == typeof(DeviceHost).Assembly || asm.IsDynamic)
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (var t in types)
                {
                    if (t.IsAbstract || !baseType.IsAssignableFrom(t))
                    {
                        continue;
                    }
                    var attr = (ActivityAttribute)Attribute.GetCustomAttribute(t, typeof(ActivityAttribute));
                    var sattr = (ServiceAttribute)Attribute.GetCustomAttribute(t, typeof(ServiceAttribute));
                    if (t.FullName == name || attr?.Name == name || sattr?.Name == name)
                    {
                        return t;
                    }
                    if (t.Name == shortName)
                    {
                        byShortName ??= t;
                    }
                }
            }
            return byShortName;
        }

        #endregion
    }
}
