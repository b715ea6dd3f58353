/*
 * Runs one switch command against a SwitchHandler by writing a state byte at BtSwithIndex. The
 * immediate handlers write 0, 1 or 2 at once. The timed handlers start a background thread that
 * pulses the switch. Each Action keeps that thread in ThreadInstance, so a new timed run or
 * KillOldThreadIfExists can interrupt it first. Method holds whichever handler the action was
 * built with.
 */
using System;
using System.Threading;

namespace TalreRo.VoiceCommands.Models
{
    internal class Action
    {
        public int BtSwithIndex { get; set; }

        public string Name { get; internal set; }

        public Action<SwitchHandler> Method { get; set; }

        public int OnSeconds { get; set; }
        public int OffSeconds { get; set; }
        public int Times { get; set; }

        public Thread ThreadInstance { get; set; }

        /// <summary>
        /// Writes the requested state and clears its applied flag, so the switch item picks it up.
        /// BtSwithIndex must be within both arrays, or the write throws.
        /// </summary>
        private void setSwitchValue(SwitchHandler switchHandler, byte value)
        {
            switchHandler.switchStates[BtSwithIndex] = value;
            switchHandler.switchStateApplied[BtSwithIndex] = 0;
        }

        public void OnAction(SwitchHandler switchHandler) { setSwitchValue(switchHandler, 1); }
        public void State2Action(SwitchHandler switchHandler) { setSwitchValue(switchHandler, 2); }
        public void OffAction(SwitchHandler switchHandler) { setSwitchValue(switchHandler, 0); }

        public void OnForSecondsAction(SwitchHandler switchHandler)
        {
            KillOldThreadIfExists();
            ThreadInstance = new Thread(() =>
            {
                try
                {
                    setSwitchValue(switchHandler, 1);
                    // Sleep takes milliseconds, so OnSeconds 5 gives 5000. An interrupt during the
                    // sleep ends the thread before the next write, so the switch keeps whatever
                    // state it had at that moment.
                    Thread.Sleep(OnSeconds * 1000);
                    setSwitchValue(switchHandler, 0);
                }
                catch (ThreadInterruptedException ex) { }
            });

            // A background thread does not keep the process alive while a pulse is still running.
            ThreadInstance.IsBackground = true;
            ThreadInstance.Start();
        }
        public void OnForSecondsManyTimesAction(SwitchHandler switchHandler)
        {
            KillOldThreadIfExists();
            ThreadInstance = new Thread(() =>
            {
                try
                {
                    // With OnSeconds 5, OffSeconds 4 and Times 3 this runs three 9-second cycles,
                    // 27 seconds in all, and ends switched off. If Times is 0 or less, nothing is
                    // written.
                    for (int i = 0; i < Times; i++)
                    {
                        setSwitchValue(switchHandler, 1);
                        Thread.Sleep(OnSeconds * 1000);
                        setSwitchValue(switchHandler, 0);
                        Thread.Sleep(OffSeconds * 1000);
                    }
                }
                catch (ThreadInterruptedException ex) { }
            });

            ThreadInstance.IsBackground = true;
            ThreadInstance.Start();
        }
        public void OnForSecondsUntilRunAnotherAction(SwitchHandler switchHandler)
        {
            KillOldThreadIfExists();
            ThreadInstance = new Thread(() =>
            {
                try
                {
                    // This loop has no exit condition, so the thread ends only when it is
                    // interrupted.
                    while (true)
                    {
                        setSwitchValue(switchHandler, 1);
                        Thread.Sleep(OnSeconds * 1000);
                        setSwitchValue(switchHandler, 0);
                        Thread.Sleep(OffSeconds * 1000);
                    }
                }
                catch (ThreadInterruptedException ex) { }
            });

            ThreadInstance.IsBackground = true;
            ThreadInstance.Start();
        }

        /// <summary>
        /// Interrupt wakes a sleeping thread, or takes effect at its next Sleep. Join then waits at
        /// most one second before the reference is dropped. This touches only this Action's own
        /// thread.
        /// </summary>
        public void KillOldThreadIfExists()
        {
            if (ThreadInstance != null)
            {
                ThreadInstance.Interrupt();
                ThreadInstance.Join(1000);
                ThreadInstance = null;
            }
        }
    }
}
