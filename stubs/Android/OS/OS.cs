// Stand-in of Android.OS (Mono.Android) except Handler/Looper (OS/Handler.cs): Bundle, Build,
// IBinder, IParcelable and AsyncTask, whose background part runs on a real thread and whose
// results come back through the UI queue.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.StandIn;

namespace Android.OS
{
    public partial interface IParcelable
    {
    }

    public partial interface IBinder
    {
    }

    public partial class Binder : Java.Lang.Object, IBinder
    {
    }

    public enum BuildVersionCodes
    {
        Base = 1,
        Kitkat = 19,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34,
    }

    public static partial class Build
    {
        /// <summary>The stand-in phone runs Android 14.</summary>
        public static partial class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;

            public static string Release => "14";
        }
    }

    /// <summary>Keys to values; values are kept as given and boxed into Java objects by Get.</summary>
    public sealed partial class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        public Bundle() { }

        public Bundle(Bundle b) { PutAll(b); }

        internal void Put(string key, object value) => map[key] = value;

        public void PutAll(Bundle b)
        {
            if (b != null)
            {
                foreach (var kv in b.map)
                {
                    map[kv.Key] = kv.Value;
                }
            }
        }

        public int Size() => map.Count;

        public bool IsEmpty => map.Count == 0;

        public bool ContainsKey(string key) => map.ContainsKey(key);

        public ICollection<string> KeySet() => map.Keys;

        public void Remove(string key) => map.Remove(key);

        public void Clear() => map.Clear();

        public Java.Lang.Object Get(string key)
        {
            map.TryGetValue(key, out var v);
            switch (v)
            {
                case Java.Lang.Object o: return o;
                case string s: return s;
                case bool b: return b;
                case int i: return i;
                case long l: return l;
                case float f: return f;
                case double d: return d;
                default: return null;
            }
        }

        T Value<T>(string key, T defaultValue) => map.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public void PutString(string key, string value) => map[key] = value;
        public void PutBoolean(string key, bool value) => map[key] = value;
        public void PutInt(string key, int value) => map[key] = value;
        public void PutLong(string key, long value) => map[key] = value;
        public void PutFloat(string key, float value) => map[key] = value;
        public void PutDouble(string key, double value) => map[key] = value;
        public void PutParcelable(string key, IParcelable value) => map[key] = value;
        public void PutBundle(string key, Bundle value) => map[key] = value;

        public string GetString(string key) => Value<string>(key, null);
        public string GetString(string key, string defaultValue) => Value(key, defaultValue);
        public bool GetBoolean(string key, bool defaultValue = false) => Value(key, defaultValue);
        public int GetInt(string key, int defaultValue = 0) => Value(key, defaultValue);
        public long GetLong(string key, long defaultValue = 0) => Value(key, defaultValue);
        public float GetFloat(string key, float defaultValue = 0) => Value(key, defaultValue);
        public double GetDouble(string key, double defaultValue = 0) => Value(key, defaultValue);
        public byte[] GetByteArray(string key) => Value<byte[]>(key, null);
        public string[] GetStringArray(string key) => Value<string[]>(key, null);
        public Java.Lang.Object GetParcelable(string key) => Value<object>(key, null) as Java.Lang.Object;
        public Bundle GetBundle(string key) => Value<Bundle>(key, null);

        public override string ToString() => "Bundle[" + string.Join(", ", map.Keys) + "]";
    }

    /// <summary>Runs DoInBackground on a real thread; OnPreExecute at once, OnProgressUpdate,
    /// OnPostExecute and OnCancelled through the UI queue.</summary>
    public abstract partial class AsyncTask : Java.Lang.Object
    {
        public enum Status
        {
            Pending,
            Running,
            Finished,
        }

        System.Threading.Thread worker;
        volatile bool cancelled;
        volatile Status status = Status.Pending;

        public bool IsCancelled => cancelled;

        public Status GetStatus() => status;

        protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] native_parms);

        protected virtual void OnPreExecute() { }

        protected virtual void OnPostExecute(Java.Lang.Object result) { }

        protected virtual void OnProgressUpdate(params Java.Lang.Object[] values) { }

        protected virtual void OnCancelled() { }

        protected void PublishProgress(params Java.Lang.Object[] values)
        {
            if (!cancelled)
            {
                DeviceHost.Post(() => OnProgressUpdate(values));
            }
        }

        public AsyncTask Execute(params Java.Lang.Object[] @params)
        {
            Run(() => DoInBackground(@params), r => OnPostExecute((Java.Lang.Object)r));
            return this;
        }

        private protected void Run(Func<object> background, Action<object> post)
        {
            if (status != Status.Pending)
            {
                throw new Java.Lang.IllegalStateException(status == Status.Running
                    ? "Cannot execute task: the task is already running."
                    : "Cannot execute task: the task has already been executed (a task can be executed only once)");
            }
            status = Status.Running;
            OnPreExecute();
            worker = new System.Threading.Thread(() =>
            {
                object result = null;
                try
                {
                    result = background();
                }
                catch (ThreadInterruptedException) when (cancelled)
                {
                }
                catch (Exception e)
                {
                    DeviceHost.Output("E/AndroidRuntime: FATAL EXCEPTION: AsyncTask");
                    DeviceHost.ReportException(e);
                }
                DeviceHost.Post(() =>
                {
                    status = Status.Finished;
                    if (cancelled)
                    {
                        OnCancelled();
                    }
                    else
                    {
                        post(result);
                    }
                });
            })
            { IsBackground = true, Name = GetType().Name };
            worker.Start();
        }

        public bool Cancel(bool mayInterruptIfRunning)
        {
            if (status == Status.Finished || cancelled)
            {
                return false;
            }
            cancelled = true;
            if (mayInterruptIfRunning)
            {
                worker?.Interrupt();
            }
            return true;
        }
    }

    public abstract partial class AsyncTask<TParams, TProgress, TResult> : AsyncTask
    {
        protected abstract TResult RunInBackground(params TParams[] @params);

        protected virtual void OnPostExecute(TResult result) { }

        protected virtual void OnProgressUpdate(params TProgress[] values) { }

        protected sealed override Java.Lang.Object DoInBackground(params Java.Lang.Object[] native_parms) =>
            throw new NotSupportedException("Execute the typed task with its own parameters.");

        protected void PublishProgress(params TProgress[] values)
        {
            if (!IsCancelled)
            {
                DeviceHost.Post(() => OnProgressUpdate(values));
            }
        }

        public AsyncTask<TParams, TProgress, TResult> Execute(params TParams[] @params)
        {
            Run(() => RunInBackground(@params), r => OnPostExecute(r is TResult t ? t : default));
            return this;
        }
    }
}
