/*
 * Builds the realtime item catalogue when a RealtimeDataHandler is constructed. Each Groups row
 * becomes an RTGroupItem in groupList; then item 0, six phone items in group 1 and every Items row
 * are passed to AddItem as RealtimeDataItem objects. Items rows map field for field onto the
 * RealtimeDataItem constructor, and their lookup column holds value=label pairs separated by ';'.
 * Phone items take their numbers and texts from delegates instead of table values. The constructor
 * also subscribes to OnECUDataRecieved to count ECU packets, and the "Data per second" item reads
 * that count back through DataPerSecond.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FenleLin.Helpers;

namespace TalreRo
{
    /// <summary>
    /// The table of realtime data items the ECU can send (index = the ECU's channel number) and the
    /// groups the value pickers show, plus the values the phone itself supplies (10000 and up).
    /// Names must be unique: items are also looked up by name.
    /// </summary>
    public partial class RealtimeDataHandler
    {
        /// <summary>
        /// Shared by every gear item in Items, whose min of -2 and max of 8 leave room for Park and
        /// Reverse below Neutral; values without a pair here, such as 1 to 8, have no label in this
        /// table.
        /// </summary>
        const string Gears = "-2=Park;-1=Reverse;0=Neutral";

        // The first group's items 1-3 are text only: the gauge dialog removes them from its picker.
        static readonly (int id, string name, RTGroupItem.GroupClassEnum groupClass)[] Groups =
        {
            (1, "Phone", RTGroupItem.GroupClassEnum.Default),
            (2, "Engine", RTGroupItem.GroupClassEnum.Default),
            (3, "Temperatures", RTGroupItem.GroupClassEnum.Default),
            (4, "Pressures", RTGroupItem.GroupClassEnum.Default),
            (5, "Lambda and fuel", RTGroupItem.GroupClassEnum.Default),
            (6, "Vehicle", RTGroupItem.GroupClassEnum.Default),
            (7, "Switches", RTGroupItem.GroupClassEnum.Default),
            (8, "Ignition and limits", RTGroupItem.GroupClassEnum.Advanced),
            (9, "Cylinder lambda", RTGroupItem.GroupClassEnum.Advanced),
            (10, "Inputs", RTGroupItem.GroupClassEnum.Advanced),
        };

        // index, group, name, unit, scale, min, max, custom name channel (-1 = none), unit class, lookup table
        static readonly (int index, int group, string name, string unit, double scale, double min, double max, int customName, string unitClass, string lookup)[] Items =
        {
            (61, 2, "RPM", "RPM", 1, 0, 10000, -1, "", ""),
            (1, 2, "Engine load", "%", 0.1, 0, 100, -1, "", ""),
            (89, 2, "Throttle position", "%", 0.1, 0, 100, -1, "", ""),
            (2, 2, "Injection time", "ms", 0.01, 0, 25, -1, "", ""),
            (3, 2, "Injector duty", "%", 0.1, 0, 100, -1, "", ""),
            (4, 2, "Idle valve", "%", 0.1, 0, 100, -1, "", ""),
            (21, 2, "Battery voltage", "V", 0.01, 0, 16, -1, "", ""),
            (6, 2, "Engine state", "", 1, 0, 4, -1, "", "0=Off;1=Cranking;2=Running;3=Warm-up;4=Limp home"),
            (18, 3, "Coolant temp", "°C", 0.1, -40, 150, -1, "temp", ""),
            (9, 3, "Oil temp", "°C", 0.1, -40, 150, -1, "temp", ""),
            (17, 3, "Intake air temp", "°C", 0.1, -40, 150, -1, "temp", ""),
            (283, 3, "EGT", "°C", 1, 0, 1100, -1, "temp", ""),
            (7, 3, "Fuel temp", "°C", 0.1, -40, 120, -1, "temp", ""),
            (8, 3, "Gearbox oil temp", "°C", 0.1, -40, 150, -1, "temp", ""),
            (30, 3, "Coolant temp change", "°C", 0.1, -20, 20, -1, "tempRel", ""),
            (20, 4, "MAP", "kPa", 0.1, 0, 400, -1, "abspressure", ""),
            (12, 4, "Boost target", "kPa", 0.1, 0, 400, -1, "abspressure", ""),
            (64, 4, "Fuel pressure", "kPa", 0.1, 0, 700, -1, "relpressure", ""),
            (10, 4, "Oil pressure", "kPa", 0.1, 0, 1000, -1, "relpressure", ""),
            (11, 4, "Barometric pressure", "kPa", 0.1, 50, 110, -1, "", ""),
            (13, 4, "MAP rate", "kPa/sec", 0.1, -500, 500, -1, "pressureramp", ""),
            (5, 5, "Lambda", "λ", 0.001, 0.5, 1.5, -1, "", ""),
            (81, 5, "Lambda target", "λ", 0.001, 0.5, 1.5, -1, "", ""),
            (34, 5, "Lambda 2", "λ", 0.001, 0.5, 1.5, -1, "", ""),
            (110, 5, "Lambda bank 1", "λ", 0.001, 0.5, 1.5, -1, "", ""),
            (111, 5, "Lambda bank 2", "λ", 0.001, 0.5, 1.5, -1, "", ""),
            (365, 5, "Lambda average", "λ", 0.001, 0.5, 1.5, -1, "", ""),
            (14, 5, "Fuel flow", "L/h", 0.1, 0, 200, -1, "flow", ""),
            (15, 5, "Fuel consumption", "L/100km", 0.1, 0, 50, -1, "fuelCons", ""),
            (16, 5, "Fuel level", "L", 0.1, 0, 100, -1, "volumeL", ""),
            (19, 5, "Fuel trim", "%", 0.1, -25, 25, -1, "", ""),
            (108, 6, "Vehicle speed", "km/h", 0.1, 0, 300, -1, "speed", ""),
            (90, 6, "Gear", "", 1, -2, 8, -1, "", Gears),
            (713, 6, "Gear calculated", "", 1, -2, 8, -1, "", Gears),
            (715, 6, "Gear selector", "", 1, -2, 8, -1, "", Gears),
            (720, 6, "Gearbox gear", "", 1, -2, 8, -1, "", Gears),
            (904, 6, "Target gear", "", 1, -2, 8, -1, "", Gears),
            (910, 6, "Gear lever position", "", 1, -2, 8, -1, "", Gears),
            (985, 6, "Sequential gear", "", 1, -2, 8, -1, "", Gears),
            (1010, 6, "Gear display 1", "", 1, -2, 8, -1, "", Gears),
            (1011, 6, "Gear display 2", "", 1, -2, 8, -1, "", Gears),
            (22, 6, "Trip distance", "km", 0.1, 0, 1000, -1, "distanceKM", ""),
            (23, 6, "Launch distance", "m", 0.1, 0, 500, -1, "distanceM", ""),
            (24, 6, "Speed per 1000 RPM", "km/h / 1000rpm", 0.1, 0, 100, -1, "kmhper1000rpm", ""),
            (25, 6, "Speed sensor pulses", "pulses/km", 1, 0, 10000, -1, "pulseperKM", ""),
            (73, 7, "Boost switch position", "", 1, 0, 3, -1, "", ""),
            (503, 7, "Stage switch position", "", 1, 0, 10, -1, "", ""),
            (487, 8, "Rev limit", "RPM", 1, 0, 12000, -1, "", ""),
            (27, 8, "Ignition angle", "°", 0.1, -20, 60, -1, "", ""),
            (28, 8, "Knock retard", "°", 0.1, 0, 20, -1, "", ""),
            (29, 8, "Dwell time", "ms", 0.01, 0, 10, -1, "", ""),
            (821, 9, "Lambda cylinder 1", "λ", 0.001, 0.5, 1.5, -1, "", ""),
            (831, 9, "Lambda cylinder 2", "λ", 0.001, 0.5, 1.5, -1, "", ""),
            (841, 9, "Lambda cylinder 3", "λ", 0.001, 0.5, 1.5, -1, "", ""),
            (851, 9, "Lambda cylinder 4", "λ", 0.001, 0.5, 1.5, -1, "", ""),
            (861, 9, "Lambda cylinder 5", "λ", 0.001, 0.5, 1.5, -1, "", ""),
            (871, 9, "Lambda cylinder 6", "λ", 0.001, 0.5, 1.5, -1, "", ""),
            (881, 9, "Lambda cylinder 7", "λ", 0.001, 0.5, 1.5, -1, "", ""),
            (891, 9, "Lambda cylinder 8", "λ", 0.001, 0.5, 1.5, -1, "", ""),
            (401, 10, "Analog input 1 {x}", "{y}", 0.01, 0, 5, 1, "", ""),
            (402, 10, "Analog input 2 {x}", "{y}", 0.01, 0, 5, 2, "", ""),
            (403, 10, "Analog input 3 {x}", "{y}", 0.01, 0, 5, 3, "", ""),
            (404, 10, "Analog input 4 {x}", "{y}", 0.01, 0, 5, 4, "", ""),
            (405, 10, "Digital input 1 {x}", "{y}", 1, 0, 1, 5, "", ""),
            (406, 10, "Digital input 2 {x}", "{y}", 1, 0, 1, 6, "", ""),
        };

        /// <summary>
        /// Packet-rate window: dataCount counts packets in the current window, dataPerSecond holds
        /// the count of the last finished window, and dataSecond is when the current window
        /// started.
        /// </summary>
        int dataCount;
        int dataPerSecond;
        DateTime dataSecond = DateTime.Now;

        public RealtimeDataHandler()
        {
            // Groups rows keep their order in groupList, so the pickers list the groups from 1 to
            // 10.
            foreach (var g in Groups)
            {
                groupList.Add(new RTGroupItem() { GroupID = g.id, GroupName = g.name, GroupClass = g.groupClass });
            }

            // Index 0 stands for "no value" (a gauge's unset second value): blank, in no group.
            AddItem(new RealtimeDataItem(0, 0, "None", "", 1, 0, 0, -1, "", "0=", null, true));

            // Phone values: the item reads them itself when drawn and ignores ECU data for them.
            AddPhoneItem(10000, "GPS speed", "km/h", 0.1, 300, "speed", () => Activity1.Speed * 3.6, null);
            // The three date and time items share SecondOfDay as their number, which runs from 0
            // to 86399 and so fits the max of 86400, while the shown text comes from the text
            // delegate.
            AddPhoneItem(10001, "Date and time", "", 1, 86400, "", SecondOfDay, () => Now(dateTimeFormatUS, dateTimeFormatMetric));
            AddPhoneItem(10002, "Date", "", 1, 86400, "", SecondOfDay, () => Now(dateFormatUS, dateFormatMetric));
            AddPhoneItem(10003, "Time", "", 1, 86400, "", SecondOfDay, () => Now(timeFormatUS, timeFormatMetric));
            // Both null-conditionals make this 0 while no activity or main view exists yet, so the
            // gauge never reads a missing object.
            AddPhoneItem(10004, "Frames per second", "FPS", 1, 100, "", () => Activity1.act?.mainView?.FramesPerSecond ?? 0, null);
            AddPhoneItem(10005, "Data per second", "DPS", 1, 100, "", DataPerSecond, null);

            // Only rows whose unitClass is "abspressure" (MAP and Boost target) get a one-entry
            // list holding "Bar" as the last argument; all other rows get null.
            foreach (var i in Items)
            {
                AddItem(new RealtimeDataItem(i.index, i.group, i.name, i.unit, i.scale, i.min, i.max, i.customName, i.unitClass, i.lookup,
                    i.unitClass == "abspressure" ? new List<string>() { "Bar" } : null));
            }

            // The window is closed only when a packet arrives one second or more after it started.
            // Example: packets at 0.0, 0.3, 0.6 and 0.9 s give dataCount 4; a packet at 1.1 s sets
            // dataPerSecond to 4, restarts the window at 1.1 s and is then counted as its first
            // packet. Because the window closes only on a packet, one window can span more than
            // one second.
            OnECUDataRecieved += (items) =>
            {
                if ((DateTime.Now - dataSecond).TotalSeconds >= 1)
                {
                    dataPerSecond = dataCount;
                    dataCount = 0;
                    dataSecond = DateTime.Now;
                }
                dataCount++;
            };
        }

        /// <summary>
        /// Every phone item is placed in group 1, with min 0, no custom name channel and no lookup.
        /// value supplies the number, and text, which is null for the purely numeric items,
        /// supplies a display string.
        /// </summary>
        void AddPhoneItem(int index, string name, string unit, double scale, double max, string unitClass, Func<double> value, Func<string> text)
        {
            var item = new RealtimeDataItem(index, 1, name, unit, scale, 0, max, -1, unitClass, "", null, true);
            item.GetAndroidValue = value;
            item.GetAndroidValueString = text;
            AddItem(item);
        }

        static double SecondOfDay()
        {
            // Drops the fraction of a second, so 13:45:30.7 gives floor(49530.7) = 49530.
            return Math.Floor(DateTime.Now.TimeOfDay.TotalSeconds);
        }

        static string Now(string formatUS, string formatMetric)
        {
            // Units.TimeImperial picks which of the two format strings is used. InvariantCulture
            // keeps culture-dependent parts of the output, such as month names and separators, the
            // same whatever the phone's locale is.
            return DateTime.Now.ToString(Units.TimeImperial ? formatUS : formatMetric, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// dataPerSecond changes only when a packet arrives. After the data stops, this would keep
        /// showing the last rate, so a window older than 2 s reads as 0. Example: if the window
        /// started at 5.0 s and no packet follows, the call returns the old rate at 6.5 s and
        /// returns 0 at 7.5 s.
        /// </summary>
        double DataPerSecond()
        {
            return (DateTime.Now - dataSecond).TotalSeconds > 2 ? 0 : dataPerSecond;
        }
    }
}
