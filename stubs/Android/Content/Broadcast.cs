// Stand-in of Android.Content.BroadcastReceiver and IntentFilter (Mono.Android) and of the phone's
// broadcast dispatch: a broadcast reaches, through the UI queue, every receiver registered with a
// filter for its action, in order; a receiver may abort it for those after it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed partial class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
    }

    public partial class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();

        public IntentFilter() { }

        public IntentFilter(string action) { AddAction(action); }

        public void AddAction(string action)
        {
            if (!actions.Contains(action))
            {
                actions.Add(action);
            }
        }

        public bool MatchAction(string action) => action != null && actions.Contains(action);
    }

    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);

        /// <summary>True once the receiver aborted the broadcast it is handling.</summary>
        public bool AbortBroadcast { get; private set; }

        public void InvokeAbortBroadcast() => AbortBroadcast = true;

        internal bool Deliver(Context context, Intent intent)
        {
            AbortBroadcast = false;
            OnReceive(context, intent);
            return AbortBroadcast;
        }
    }
}

namespace Android.StandIn
{
    public static partial class DeviceHost
    {
        sealed class Registration
        {
            public Context Context;
            public BroadcastReceiver Receiver;
            public IntentFilter Filter;
        }

        static readonly List<Registration> receivers = new List<Registration>();

        public static void RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers)
            {
                receivers.Add(new Registration { Context = context, Receiver = receiver, Filter = filter });
            }
        }

        public static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                if (receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                {
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        /// <summary>Sends a broadcast (the device's `broadcast ACTION`): delivered on the UI thread to
        /// the receivers whose filter matches, until one aborts it.</summary>
        public static void SendBroadcast(Intent intent)
        {
            Post(() =>
            {
                Registration[] targets;
                lock (receivers)
                {
                    targets = receivers.Where(r => r.Filter.MatchAction(intent.Action)).ToArray();
                }
                foreach (var r in targets)
                {
                    bool aborted = false;
                    RunGuarded(() => aborted = r.Receiver.Deliver(r.Context, intent));
                    if (aborted)
                    {
                        break;
                    }
                }
            });
        }

        /// <summary>Hands the intent to a new instance of a receiver class of the app, as Android does
        /// for a receiver declared in the manifest (the device's `start CLASS`).</summary>
        public static void StartReceiver(Type receiverType, Intent intent)
        {
            Post(() =>
            {
                var receiver = (BroadcastReceiver)Activator.CreateInstance(receiverType, true);
                RunGuarded(() => receiver.Deliver(Android.App.Application.Context, intent));
            });
        }
    }
}
