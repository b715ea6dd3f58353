/*
 * Builds the fixed catalogue of named switch actions once and lets the UI and saved commands find
 * entries by name. The list order is both the order GetActionsAdapter shows and the position
 * GetActionIndex returns, so adapter positions and indexes stay in step. Names are the lookup key,
 * so a stored name that no longer matches any entry finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Widget;

namespace TalreRo.VoiceCommands.Models
{
    internal class Actions
    {
        private static Actions instance;
        public static Actions Instance
        {
            get
            {
                // The instance is created on first access, so the list is built once and shared by
                // every caller.
                if (instance == null)
                {
                    instance = new Actions();
                }

                return instance;
            }
        }

        List<Action> actionsList;
        private Actions()
        {
            actionsList = new List<Action>();

            // The three boost levels share switch index 0 and differ only in the state they write:
            // 0, 1 and 2.
            Action boost1Action = new Action() { BtSwithIndex = 0, Name = "Boost level 1" };
            boost1Action.Method += boost1Action.OffAction;
            actionsList.Add(boost1Action);

            Action boost2Action = new Action() { BtSwithIndex = 0, Name = "Boost level 2" };
            boost2Action.Method += boost2Action.OnAction;
            actionsList.Add(boost2Action);

            Action boost3Action = new Action() { BtSwithIndex = 0, Name = "Boost level 3" };
            boost3Action.Method += boost3Action.State2Action;
            actionsList.Add(boost3Action);

            // Switches 1 to 8 each add five entries, so the list holds 3 + 8 × 5 = 43 actions,
            // with the boost levels at positions 0 to 2.
            addSwithActionsToList(1); addSwithActionsToList(2); addSwithActionsToList(3); addSwithActionsToList(4);
            addSwithActionsToList(5); addSwithActionsToList(6); addSwithActionsToList(7); addSwithActionsToList(8);
        }

        private void addSwithActionsToList(int switchIndex)
        {
            Action onAction = new Action() { BtSwithIndex = switchIndex, Name = "BT switch " + switchIndex + " On" };
            onAction.Method += onAction.OnAction;
            actionsList.Add(onAction);

            Action offAction = new Action() { BtSwithIndex = switchIndex, Name = "BT switch " + switchIndex + " off" };
            offAction.Method += offAction.OffAction;
            actionsList.Add(offAction);

            Action onForSecs = new Action() { BtSwithIndex = switchIndex, Name = "BT switch " + switchIndex + " On for 5 s", OnSeconds = 5 };
            onForSecs.Method += onForSecs.OnForSecondsAction;
            actionsList.Add(onForSecs);

            Action onForManyTimes = new Action() { BtSwithIndex = switchIndex, Name = "BT switch " + switchIndex + " On 5s off 4s x3", OnSeconds = 5, OffSeconds = 4, Times = 3 };
            onForManyTimes.Method += onForManyTimes.OnForSecondsManyTimesAction;
            actionsList.Add(onForManyTimes);

            // Each entry is a separate Action, so each timed entry owns its own thread even when
            // several entries share one switch.
            Action onUntilAnotherCommand = new Action() { BtSwithIndex = switchIndex, Name = "BT switch " + switchIndex + " On 5s off 4s Untill run another action", OnSeconds = 5, OffSeconds = 4 };
            onUntilAnotherCommand.Method += onUntilAnotherCommand.OnForSecondsUntilRunAnotherAction;
            actionsList.Add(onUntilAnotherCommand);
        }

        public ArrayAdapter GetActionsAdapter(Context context)
        {
            ArrayAdapter arrayAdapter = new ArrayAdapter(context, Android.Resource.Layout.SimpleSpinnerItem);
            foreach (Action a in actionsList)
            {
                // Only the name is shown; a selection maps back to an action through GetAction or
                // GetActionIndex.
                arrayAdapter.Add(new Java.Lang.String(a.Name));
            }

            return arrayAdapter;
        }

        public Action GetAction(string name)
        {
            // If two names are equal, the first match wins; null is returned when nothing matches.
            return actionsList.Where(a => a.Name == name).FirstOrDefault();
        }

        public int GetActionIndex(string name)
        {
            // Returns -1 for an unknown name, because IndexOf finds no null entry in the list.
            return actionsList.IndexOf(GetAction(name));
        }

        /// <summary>
        /// Entries for one switch hold separate threads, so all of them are stopped, not just one.
        /// </summary>
        public void KillOldThreadsIfExists(int bTSwitchIndex)
        {
            foreach (Action a in actionsList.Where(a => a.BtSwithIndex == bTSwitchIndex).ToList())
            {
                a.KillOldThreadIfExists();
            }
        }
    }
}
