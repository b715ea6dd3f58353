/*
 * Background thread that polls the switch states and realtime engine values for each registered
 * listener and notifies a listener only when its value changes. AddListener and RemoveListener
 * lock the same list as the polling pass, so listeners can be added or removed from other threads.
 * Setting Stop ends the loop after the current pass.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Java.Lang;
using TalreRo;

namespace Dasho {
    public class DashoVParamsValuesThread : Java.Lang.Thread {

        Context context = null;
        BTComHandlerTask comThread = null;

        public bool Stop { get; set; }

        List<DashoVParamListener> listeners = new List<DashoVParamListener>();
        public DashoVParamsValuesThread(Context context, BTComHandlerTask comThread) {
            this.comThread = comThread;
            this.context = context;
        }

        public void AddListener(DashoVParamListener listener) {
            lock(listeners) {
                listeners.Add(listener);
            }
        }

        public void RemoveListener(DashoVParamListener listener) {
            lock(listeners) {
                listeners.Remove(listener);
            }
        }

        DateTime lastUpdate = DateTime.Now;

        public override void Run() {
            while(!Stop) {
                // Passes start at least 17 ms apart; until then the loop checks the time again at
                // once.
                if((DateTime.Now-lastUpdate).TotalMilliseconds < 17) {
                    continue;
                }
                lastUpdate = DateTime.Now;
                try {
                    lock (listeners) {
                        foreach (var listener in listeners) {
                            if (listener.Index != -1) {
                                var val = 0.0;
                                if (listener.IsSwitch) {
                                    // The index means a position in the switch state array for
                                    // switches and in rtDataHandler for engine values.
                                    val = BTComHandlerTask.SwitchHandler.switchStates[listener.Index];
                                } else {
                                    val = Activity1.act.rtDataHandler[listener.Index].Value;
                                }
                                // LastValue starts at -1, so the first reading fires unless it is
                                // exactly -1.
                                if (listener.LastValue != val) {
                                    listener.LastValue = val;
                                    listener.Invoke(val);
                                }
                            }
                        }
                    }
                } catch (System.Exception) {
                }
                // Each pass ends with a 10 ms sleep. Any exception in a pass is dropped, and
                // polling goes on with the next pass.
                Sleep(10);
            }
        }
    }
}
