/*
 * Holds the ECU switch functions: ten switches (0..9) and four extra buttons (GUI items 10..13, here
 * 0..3; ECU firmware 1.151 and newer), their names and the labels of their states. Switch 0 has three
 * positions (0..2), switch 9 has GetSwitchStateCount(9) stages (states 1..n), the others are off/on.
 * The GUI writes a new state into switchStates / extraSwitchStates and BTComHandlerTask sends the
 * changes to the ECU. A state that the ECU reports is written back with switchStateApplied = 0, so
 * the switch item picks it up and sets it to 1 again.
 * switchNames holds the state labels: 0..2 the positions of switch 0, 3..10 the on-labels of switches
 * 1..8, 11.. the stages of switch 9.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TalreRo
{
    public class SwitchHandler
    {
        #region Fields
        public const int SwitchCount = 10;
        public const int ExtraSwitchCount = 4;
        const int FirstStageName = 11;

        // Set once the ECU has reported its switch states, cleared when the link is lost.
        public static bool switchStatesRecieved = false;

        public int[] switchStates = new int[SwitchCount];
        public int[] switchStateApplied = new int[SwitchCount];
        public int[] extraSwitchStates = new int[ExtraSwitchCount];
        public int[] extraSwitchStateApplied = new int[ExtraSwitchCount];

        public List<string> switchNames = new List<string>();

        string[] functionNames = new string[SwitchCount];
        string[] extraNames = new string[ExtraSwitchCount];

        // The states the ECU holds (last sent or reported); null until the ECU has reported them.
        int[] ecuStates;
        #endregion

        public SwitchHandler()
        {
            for (int i = 0; i < SwitchCount; i++)
                functionNames[i] = "Switch " + (i + 1);
            for (int i = 0; i < ExtraSwitchCount; i++)
                extraNames[i] = "Button " + (i + 1);

            switchNames.AddRange(new[] { "Pos 1", "Pos 2", "Pos 3" });
            for (int i = 1; i <= 8; i++)
                switchNames.Add("On");
            switchNames.AddRange(new[] { "Stage 1", "Stage 2", "Stage 3" });
        }

        #region Names and values
        public string getSwitchName(int idx, bool extra = false)
        {
            string[] names = extra ? extraNames : functionNames;
            return idx >= 0 && idx < names.Length ? names[idx] : "";
        }

        public int GetSwitchStateCount(int idx)
        {
            if (idx == 0)
                return 3;
            if (idx == 9)
                return Math.Max(2, switchNames.Count - FirstStageName);
            return 2;
        }

        // Text of a switch state; without val the current state is used.
        public string GetStringVal(int function, double val = double.NaN)
        {
            int state = double.IsNaN(val) ? switchStates[function] : (int)Math.Round(val);

            if (function == 0)
                return GetStateName(Math.Clamp(state, 0, 2), "");
            if (function == 9)
                return GetStateName(FirstStageName + Math.Clamp(state - 1, 0, GetSwitchStateCount(9) - 1), state.ToString());
            if (state == 0)
                return "Off";
            return GetStateName(2 + function, "On");
        }

        string GetStateName(int i, string fallback)
        {
            return i < switchNames.Count && switchNames[i] != "" ? switchNames[i] : fallback;
        }
        #endregion

        #region ECU packages
        // Names package: NUL separated ASCII texts, 10 switch names, 4 extra button names, then the state labels.
        public void LoadNamesFromDataPackage(byte[] inputData)
        {
            var texts = Encoding.ASCII.GetString(inputData).Split('\0');
            for (int i = 0; i < texts.Length; i++)
            {
                if (i < SwitchCount)
                    functionNames[i] = texts[i];
                else if (i < SwitchCount + ExtraSwitchCount)
                    extraNames[i - SwitchCount] = texts[i];
            }
            if (texts.Length > SwitchCount + ExtraSwitchCount)
                switchNames = texts.Skip(SwitchCount + ExtraSwitchCount).ToList();
        }

        // States package: one byte per switch (0..9), then one per extra button (0..3).
        public void LoadStatesFromDataPackage(byte[] inputData)
        {
            if (inputData.Length != SwitchCount + ExtraSwitchCount)
                return;

            for (int i = 0; i < inputData.Length; i++)
            {
                // Only states the ECU changed itself are taken; a pending GUI change is kept.
                if (ecuStates != null && ecuStates[i] == inputData[i])
                    continue;
                if (i < SwitchCount)
                {
                    switchStates[i] = inputData[i];
                    switchStateApplied[i] = 0;
                }
                else
                {
                    extraSwitchStates[i - SwitchCount] = inputData[i];
                    extraSwitchStateApplied[i - SwitchCount] = 0;
                }
            }
            ecuStates = inputData.Select(b => (int)b).ToArray();
            switchStatesRecieved = true;
        }

        public byte[] GetStatesDataPackage()
        {
            return switchStates.Concat(extraSwitchStates).Select(s => (byte)s).ToArray();
        }

        // The states package when the GUI changed a state the ECU does not have yet, else null.
        public byte[] GetChangedStatesDataPackage()
        {
            byte[] states = GetStatesDataPackage();
            if (ecuStates == null || states.Select(b => (int)b).SequenceEqual(ecuStates))
                return null;

            ecuStates = states.Select(b => (int)b).ToArray();
            return states;
        }

        // After the link is lost the ECU states are unknown again.
        public void Disconnected()
        {
            ecuStates = null;
            switchStatesRecieved = false;
        }
        #endregion
    }
}
