// Stand-in of Google Play services (Xamarin.GooglePlayServices.*): GoogleApiClient, the Wearable
// Message/Node/Data APIs and the fused location callback types. The watch is a device: the device's `watch PATH TEXT`
// (DeviceHost.WatchMessage) reaches the message listeners, DeviceHost.WatchNodes watches are
// connected (MDASH_WATCHES at start, then the device's `watches N`, which tells the node listeners),
// and while one is, each data item the app puts is printed "DATA path: key=value ...". Calls made
// through a client wait until it is connected, as Play services queue them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Wearable;
using Android.OS;
using Android.StandIn;

namespace Android.Gms.Common
{
    public sealed partial class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;

        public ConnectionResult(int statusCode, string errorMessage = null)
        {
            ErrorCode = statusCode;
            ErrorMessage = errorMessage;
        }

        public int ErrorCode { get; }

        public string ErrorMessage { get; }

        public bool IsSuccess => ErrorCode == Success;
    }
}

namespace Android.Gms.Common.Apis
{
    public sealed partial class Api : Java.Lang.Object
    {
        internal Api(string name) { Name = name; }

        internal string Name { get; }
    }

    public partial interface IResult
    {
        Statuses Status { get; }
    }

    public sealed partial class Statuses : Java.Lang.Object, IResult
    {
        public Statuses(int statusCode) { StatusCode = statusCode; }

        public int StatusCode { get; }

        public bool IsSuccess => StatusCode == 0;

        public Statuses Status => this;
    }

    public partial interface IPendingResult
    {
        IResult Await();

        bool IsCanceled { get; }

        void Cancel();
    }

    /// <summary>A call queued on its client; its result comes once the client is connected.</summary>
    public partial class PendingResult : Java.Lang.Object, IPendingResult
    {
        readonly TaskCompletionSource<IResult> result = new TaskCompletionSource<IResult>();

        internal PendingResult(GoogleApiClient client, Func<IResult> call)
        {
            client.Enqueue(() =>
            {
                if (!IsCanceled)
                {
                    result.TrySetResult(call());
                }
            });
        }

        internal Task<IResult> Result => result.Task;

        /// <summary>
        /// Blocks the calling thread until the queued call has run, with no check of which thread
        /// calls, where Play services throws IllegalStateException when Await is called on the UI
        /// thread.
        /// </summary>
        public IResult Await() => result.Task.Result;

        public bool IsCanceled { get; private set; }

        /// <summary>
        /// Only sets the flag, so a call that has not yet run is skipped and its result is never
        /// set, where Play services completes a cancelled result with a cancelled status.
        /// </summary>
        public void Cancel() => IsCanceled = true;
    }

    public static partial class IPendingResultExtensions
    {
        /// <summary>Calls back on the UI thread with the result once it is there.</summary>
        public static void SetResultCallback<T>(this IPendingResult self, Action<T> callback) where T : class, IResult =>
            ((PendingResult)self).Result.ContinueWith(t => DeviceHost.Post(() => callback(t.Result as T)), TaskContinuationOptions.OnlyOnRanToCompletion);
    }

    public partial class GoogleApiClient : Java.Lang.Object
    {
        public partial interface IConnectionCallbacks
        {
            void OnConnected(Bundle connectionHint);
            void OnConnectionSuspended(int cause);
        }

        public partial interface IOnConnectionFailedListener
        {
            void OnConnectionFailed(ConnectionResult result);
        }

        readonly List<IConnectionCallbacks> connectionCallbacks = new List<IConnectionCallbacks>();
        readonly List<IOnConnectionFailedListener> failedListeners = new List<IOnConnectionFailedListener>();
        readonly List<Action> queued = new List<Action>();

        GoogleApiClient() { }

        public bool IsConnected { get; private set; }

        public bool IsConnecting { get; private set; }

        /// <summary>Connects through the UI queue: OnConnected, then the calls queued so far run.</summary>
        public void Connect()
        {
            if (IsConnected || IsConnecting)
            {
                return;
            }
            IsConnecting = true;
            // Connecting always succeeds on a later UI turn and the failed listeners are never
            // called, unlike Play services, which reports OnConnectionFailed when it cannot
            // connect.
            DeviceHost.Post(() =>
            {
                IsConnecting = false;
                IsConnected = true;
                foreach (var c in connectionCallbacks.ToArray())
                {
                    DeviceHost.RunGuarded(() => c.OnConnected(null));
                }
                Action[] calls;
                lock (queued)
                {
                    calls = queued.ToArray();
                    queued.Clear();
                }
                foreach (var call in calls)
                {
                    DeviceHost.RunGuarded(call);
                }
            });
        }

        public void Disconnect()
        {
            IsConnected = false;
            IsConnecting = false;
            MessageApiImpl.RemoveAll(this);
            lock (NodeApiImpl.Listeners) NodeApiImpl.Listeners.RemoveAll(l => l.client == this);
        }

        internal void Enqueue(Action call)
        {
            lock (queued)
            {
                if (!IsConnected)
                {
                    queued.Add(call);
                    return;
                }
            }
            DeviceHost.Post(call);
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly GoogleApiClient client = new GoogleApiClient();

            public Builder(Context context) { }

            /// <summary>
            /// The api argument is ignored, so Wearable calls go through on any built client, where
            /// Play services only serves the APIs added to the builder.
            /// </summary>
            public Builder AddApi(Api api) => this;

            public Builder AddConnectionCallbacks(IConnectionCallbacks listener)
            {
                client.connectionCallbacks.Add(listener);
                return this;
            }

            public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener)
            {
                client.failedListeners.Add(listener);
                return this;
            }

            public GoogleApiClient Build() => client;
        }
    }
}

namespace Android.Gms.Wearable
{
    public partial interface IMessageEvent
    {
        string Path { get; }
        string SourceNodeId { get; }
        byte[] GetData();
    }

    public partial interface IMessageApiMessageListener
    {
        void OnMessageReceived(IMessageEvent messageEvent);
    }

    public partial interface IMessageApi
    {
        IPendingResult AddListener(GoogleApiClient client, IMessageApiMessageListener listener);
        IPendingResult RemoveListener(GoogleApiClient client, IMessageApiMessageListener listener);
    }

    public partial interface INode
    {
        string Id { get; }
    }

    public partial interface INodeApiGetConnectedNodesResult : IResult
    {
        IList<INode> Nodes { get; }
    }

    public partial interface INodeApiNodeListener
    {
        void OnPeerConnected(INode peer);
        void OnPeerDisconnected(INode peer);
    }

    public partial interface INodeApi
    {
        IPendingResult AddListener(GoogleApiClient client, INodeApiNodeListener listener);
        IPendingResult GetConnectedNodes(GoogleApiClient client);
    }

    public partial interface IDataApi
    {
        IPendingResult PutDataItem(GoogleApiClient client, PutDataRequest request);
    }

    public static partial class WearableClass
    {
        public static Api API { get; } = new Api("Wearable.API");

        public static IMessageApi MessageApi { get; } = new MessageApiImpl();

        public static INodeApi NodeApi { get; } = new NodeApiImpl();

        public static IDataApi DataApi { get; } = new DataApiImpl();
    }

    /// <summary>Keys to values in the order they were put.</summary>
    public partial class DataMap : Java.Lang.Object
    {
        internal readonly List<KeyValuePair<string, object>> Entries = new List<KeyValuePair<string, object>>();

        void Put(string key, object value)
        {
            Entries.RemoveAll(e => e.Key == key);
            Entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public void PutBoolean(string key, bool value) => Put(key, value);
        public void PutDouble(string key, double value) => Put(key, value);
        public void PutInt(string key, int value) => Put(key, value);
        public void PutString(string key, string value) => Put(key, value);

        public override string ToString() =>
            string.Join(" ", Entries.Select(e => e.Key + "=" + Convert.ToString(e.Value, CultureInfo.InvariantCulture)));
    }

    public partial class PutDataRequest : Java.Lang.Object
    {
        internal PutDataRequest(string path, DataMap map)
        {
            Path = path;
            Map = map;
        }

        public string Path { get; }

        internal DataMap Map { get; }
    }

    public partial class PutDataMapRequest : Java.Lang.Object
    {
        PutDataMapRequest(string path) { Path = path; }

        public static PutDataMapRequest Create(string path) => new PutDataMapRequest(path);

        public string Path { get; }

        public DataMap DataMap { get; } = new DataMap();

        public PutDataRequest AsPutDataRequest()
        {
            var copy = new DataMap();
            copy.Entries.AddRange(DataMap.Entries);
            return new PutDataRequest(Path, copy);
        }
    }

    sealed class MessageEvent : Java.Lang.Object, IMessageEvent
    {
        readonly byte[] data;

        public MessageEvent(string path, byte[] data, string sourceNodeId)
        {
            Path = path;
            this.data = data;
            SourceNodeId = sourceNodeId;
        }

        public string Path { get; }
        public string SourceNodeId { get; }
        public byte[] GetData() => data;
    }

    sealed class Node : Java.Lang.Object, INode
    {
        public Node(int n)
        {
            Id = "watch" + n;
        }

        public string Id { get; }
    }

    sealed class MessageApiImpl : Java.Lang.Object, IMessageApi
    {
        internal static readonly List<(GoogleApiClient client, IMessageApiMessageListener listener)> Listeners = new List<(GoogleApiClient, IMessageApiMessageListener)>();

        public IPendingResult AddListener(GoogleApiClient client, IMessageApiMessageListener listener) =>
            new PendingResult(client, () =>
            {
                lock (Listeners) Listeners.Add((client, listener));
                return new Statuses(0);
            });

        public IPendingResult RemoveListener(GoogleApiClient client, IMessageApiMessageListener listener) =>
            new PendingResult(client, () =>
            {
                lock (Listeners) Listeners.RemoveAll(l => l.client == client && l.listener == listener);
                return new Statuses(0);
            });

        internal static void RemoveAll(GoogleApiClient client)
        {
            lock (Listeners) Listeners.RemoveAll(l => l.client == client);
        }
    }

    sealed class NodesResult : Java.Lang.Object, INodeApiGetConnectedNodesResult
    {
        public IList<INode> Nodes { get; } = Enumerable.Range(1, Math.Max(0, DeviceHost.WatchNodes)).Select(n => (INode)new Node(n)).ToList();

        public Statuses Status { get; } = new Statuses(0);
    }

    sealed class NodeApiImpl : Java.Lang.Object, INodeApi
    {
        internal static readonly List<(GoogleApiClient client, INodeApiNodeListener listener)> Listeners = new List<(GoogleApiClient, INodeApiNodeListener)>();

        public IPendingResult AddListener(GoogleApiClient client, INodeApiNodeListener listener) =>
            new PendingResult(client, () =>
            {
                lock (Listeners) Listeners.Add((client, listener));
                return new Statuses(0);
            });

        public IPendingResult GetConnectedNodes(GoogleApiClient client) => new PendingResult(client, () => new NodesResult());
    }

    /// <summary>Data items reach the watch in batches, as Play services sync them: the latest item of a
    /// path goes to the connected watches (printed) a second after the first put since the last sync.</summary>
    sealed class DataApiImpl : Java.Lang.Object, IDataApi
    {
        static readonly Dictionary<string, PutDataRequest> unsynced = new Dictionary<string, PutDataRequest>();

        public IPendingResult PutDataItem(GoogleApiClient client, PutDataRequest request) =>
            new PendingResult(client, () =>
            {
                if (!unsynced.ContainsKey(request.Path))
                {
                    DeviceHost.PostDelayed(() => Sync(request.Path), 1000);
                }
                unsynced[request.Path] = request;
                return new Statuses(0);
            });

        static void Sync(string path)
        {
            var request = unsynced[path];
            // An item synced while no watch is connected is dropped and is not sent when one
            // connects later, where the Wearable data layer keeps items and syncs them once a node
            // connects.
            unsynced.Remove(path);
            if (DeviceHost.WatchNodes > 0)
            {
                DeviceHost.Output($"DATA {request.Path}: {request.Map}");
            }
        }
    }
}

namespace Android.Gms.Location
{
    public partial class LocationCallback : Java.Lang.Object
    {
        public virtual void OnLocationResult(LocationResult result) { }

        public virtual void OnLocationAvailability(LocationAvailability locationAvailability) { }
    }

    public sealed partial class LocationResult : Java.Lang.Object
    {
        LocationResult(IList<Android.Locations.Location> locations) { Locations = locations; }

        public IList<Android.Locations.Location> Locations { get; }

        public Android.Locations.Location LastLocation => Locations.LastOrDefault();
    }

    public sealed partial class LocationAvailability : Java.Lang.Object
    {
        internal LocationAvailability(bool available) { IsLocationAvailable = available; }

        public bool IsLocationAvailable { get; }
    }
}

namespace Android.StandIn
{
    public static partial class DeviceHost
    {
        /// <summary>How many watches are connected (MDASH_WATCHES, default none).</summary>
        public static int WatchNodes = int.TryParse(Environment.GetEnvironmentVariable("MDASH_WATCHES"), out var n) ? n : 0;

        /// <summary>Watches connect or disconnect (the device's `watches N`): the node listeners of
        /// connected clients hear of each on the UI thread.</summary>
        public static void SetWatchNodes(int count)
        {
            int from = WatchNodes;
            WatchNodes = Math.Max(0, count);
            (GoogleApiClient client, INodeApiNodeListener listener)[] targets;
            lock (NodeApiImpl.Listeners) targets = NodeApiImpl.Listeners.Where(l => l.client.IsConnected).ToArray();
            for (int n = Math.Min(from, WatchNodes) + 1; n <= Math.Max(from, WatchNodes); n++)
            {
                var node = new Node(n);
                bool connected = WatchNodes > from;
                foreach (var t in targets)
                {
                    Post(() => RunGuarded(() =>
                    {
                        if (connected)
                        {
                            t.listener.OnPeerConnected(node);
                        }
                        else
                        {
                            t.listener.OnPeerDisconnected(node);
                        }
                    }));
                }
            }
        }

        /// <summary>A message from the watch (the device's `watch PATH TEXT`): each message listener of
        /// a connected client gets it on the UI thread.</summary>
        public static void WatchMessage(string path, string text)
        {
            (GoogleApiClient client, IMessageApiMessageListener listener)[] targets;
            lock (MessageApiImpl.Listeners) targets = MessageApiImpl.Listeners.Where(l => l.client.IsConnected).ToArray();
            if (targets.Length == 0)
            {
                Output("W/Wearable: no message listener for " + path);
                return;
            }
            var e = new MessageEvent(path, Encoding.UTF8.GetBytes(text ?? ""), "watch1");
            foreach (var t in targets)
            {
                Post(() => RunGuarded(() => t.listener.OnMessageReceived(e)));
            }
        }
    }
}
