/*
 * Represents one realtime measurement channel: it stores a scaled sample, converts it to display
 * units through an IValueConverter, and renders it as text with an optional unit. Samples arrive
 * through SetValueFromData or, for Android-backed items, are pulled from the GetAndroidValue
 * delegate whenever the value is read or formatted. Reads through Value or GetValue(string) clear
 * valueSet, so a later sample that finds it still set is counted in displayedMissed. Formatting
 * first consults the lookup table built by SetLookupTable, as exact value matches or as bit flags,
 * and otherwise picks decimal places from Scale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FenleLin.Helpers;
using TalreRo;

namespace TalreRo
{
    public class RealtimeDataItem
    {
        /// <summary>
        /// Counts samples stored by SetValueFromData while the previous sample had not yet been
        /// read.
        /// </summary>
        public int displayedMissed = 0;
        public int previusdisplayedMissed;

        public int Index { get; private set; }
        public int Group { get; private set; }

        public bool IsActive { get; set; }

        string _name;
        string _unit;

        public string UserName { get; set; }
        public string UserUnit { get; set; }

        public bool AndroidValue { get; set; } = false;

        public Func<string> GetAndroidValueString { get; set; } = null;

        public Func<double> GetAndroidValue { get; set; } = null;

        /// <summary>
        /// The {x} placeholder is removed when UserName is empty, otherwise replaced by the name in
        /// brackets, so "Temp {x}" with UserName "Oil" becomes "Temp (Oil)".
        /// </summary>
        public string Name { get { if (UserName == "") return _name.Replace("{x}", ""); else return _name.Replace("{x}", "(" + UserName + ")"); } private set => _name = value; }
        public string ShortName { get { if (UserName == "") return Name; else return UserName; } }
        /// <summary>
        /// A converter that reports a valid unit overrides the stored unit; otherwise {y} in the
        /// stored unit is replaced by UserUnit.
        /// </summary>
        public string Unit { get { if (ValueConverter.UnitValid()) return ValueConverter.GetUnit(""); else return _unit.Replace("{y}", UserUnit); } private set => _unit = value; }
        public List<string> Units { get; set; }

        /// <summary>
        /// Index 0 is a fixed default entry, followed by the converter's units and then the custom
        /// Units, in that order.
        /// </summary>
        public List<string> GetAllUnits()
        {
            var allUnits = new List<string>();
            allUnits.Add("Default System Unit");
            if (ValueConverter != null)
                allUnits.AddRange(ValueConverter.GetUnits(""));
            if (Units != null)
                allUnits.AddRange(Units);
            return allUnits;
        }

        /// <summary>
        /// Converted value without the side effects of the Value getter: it neither clears valueSet
        /// nor pulls an Android value.
        /// </summary>
        public double TempValue { get { return this.ValueConverter.ECUValueToDisplayValue(_Value, Scale, ""); } }
        private double _Value;
        public double Value
        {
            get
            {
                // Reading marks the current sample as consumed, which SetValueFromData checks
                // before counting a missed display.
                valueSet = false;
                RequstCounter = 40;
                if (AndroidValue && GetAndroidValue != null)
                {
                    this.Value = GetAndroidValue();
                }
                return this.ValueConverter.ECUValueToDisplayValue(_Value, Scale, "");
            }
            private set => _Value = value;
        }
        public override string ToString()
        {
            return FormatAsString(Value);
        }

        private System.Text.StringBuilder retStr = new System.Text.StringBuilder();
        public string ToString(double customValue)
        {
            return FormatAsString(customValue);
        }
        /// <summary>
        /// Index 0 reads the default value; indexes 1 and 2 both go through GetValue(string) with
        /// an empty unit; index 3 and above map to Units[index - 3], and any other index returns 0.
        /// </summary>
        public double GetValue(int unitIndex)
        {
            double tempRet = 0;
            if (unitIndex == 0)
            {
                tempRet = Value;
            }
            else
                if (unitIndex == 1)
            {
                tempRet = GetValue("", true);
            }
            else
                if (unitIndex == 2)
            {
                tempRet = GetValue("", false);
            }
            else
                if (unitIndex > 2 && Units.Count > unitIndex - 3)
            {
                tempRet = GetValue(Units[unitIndex - 3]);
            }

            return tempRet;
        }
        /// <summary>
        /// Indexes 0 to 2 all yield the default-unit number without unit text; higher indexes
        /// format in Units[index - 3] without unit text.
        /// </summary>
        public string ToString(int unitIndex)
        {
            string retStr = "";
            if (unitIndex == 0)
            {

                retStr = ToString("", false);
            }
            else
                if (unitIndex == 1)
            {
                retStr = ToString("", false);
            }
            else
                if (unitIndex == 2)
            {
                retStr = ToString("", false);
            }
            else
                if (unitIndex > 2 && Units.Count > unitIndex - 3)
            {
                retStr = ToString(Units[unitIndex - 3], false);
            }

            return retStr;
        }
        /// <summary>
        /// Indexes 1 and 2 take the converter's first and second unit, falling back to Unit when
        /// the converter has fewer units.
        /// </summary>
        public string GetUnit(int unitIndex)
        {
            string retStr = "";
            if (unitIndex == 0)
            {
                retStr = Unit;
            }
            else
                if (unitIndex == 1)
            {
                retStr = ValueConverter.GetUnits("").Count() > 0 ? ValueConverter.GetUnits("")[0] : Unit;
            }
            else
                if (unitIndex == 2)
            {
                retStr = ValueConverter.GetUnits("").Count() > 1 ? ValueConverter.GetUnits("")[1] : Unit;
            }
            else

                if (unitIndex > 2 && Units.Count > unitIndex - 3)
            {
                retStr = Units[unitIndex - 3];
            }

            return retStr;
        }
        public string ToString(string customUnit, bool showUnit = true)
        {
            return FormatAsString(this.GetValue(customUnit), customUnit, showUnit);
        }
        /// <summary>
        /// Converts the stored sample into the requested unit and, like the Value getter, marks it
        /// as read.
        /// </summary>
        public double GetValue(string customUnit)
        {
            valueSet = false;
            RequstCounter = 40;
            return this.ValueConverter.ECUValueToDisplayValue(_Value, Scale, customUnit);
        }
        public double GetValue(string customUnit, bool imperial)
        {
            return GetValue(customUnit);
        }
        /// <summary>
        /// For Android items the stored value is refreshed first, and the delegate's own text, when
        /// present, replaces the formatted number; val itself was computed by the caller before
        /// that refresh.
        /// </summary>
        public string FormatAsString(double val, string customUnit = "", bool showUnit = true)
        {
            // The builder is a field reused across calls, so it is cleared before each use.
            retStr.Clear();
            if (AndroidValue)
            {
                if (GetAndroidValue != null)
                {
                    this.Value = GetAndroidValue();
                }
                if (GetAndroidValueString != null)
                {
                    retStr.Append(GetAndroidValueString());
                }
                else
                {
                    retStr.Append(FormatAsStringNoUnit(val, customUnit));
                }
            }
            else
            {
                retStr.Append(FormatAsStringNoUnit(val, customUnit));
            }
            // A non-empty custom unit wins over the item's own Unit; nothing is appended when both
            // are empty.
            if (showUnit)
            {
                if (customUnit != "" && customUnit != null)
                    retStr.Append(" ").Append(customUnit);
                else
                    if (this.Unit != null && this.Unit != "")
                    retStr.Append(" ").Append(this.Unit);
            }
            return retStr.ToString();
        }

        /// <summary>
        /// Keys are raw values (display value divided by Scale) or, in bitwise mode, single-bit
        /// masks such as 1, 2, 4.
        /// </summary>
        Dictionary<double, string> valueLookupTable = new Dictionary<double, string>();
        bool valueLookupBitwise = false;
        string retStrFormatAsStringNoUnit;

        /// <summary>
        /// Parses entries such as "0=Off;1=On" separated by ';'; a "bitfields" entry switches
        /// formatting to bit-flag mode.
        /// </summary>
        public void SetLookupTable(string lookupTableStr)
        {
            // An empty string returns before clearing, so any previously loaded table stays in
            // place.
            if (lookupTableStr == "")
                return;

            valueLookupTable.Clear();

            var entries = lookupTableStr.Split(new char[] { ';' });

            for (int i = 0; i < entries.Length; i++)
            {
                if (entries[i].ToLower() == "bitfields")
                {
                    valueLookupBitwise = true;
                    continue;
                }

                var valueShowStr = entries[i].Split(new char[] { '=' });

                // Entries without exactly one '=' or whose key does not parse as an
                // invariant-culture number are skipped; a repeated key makes Dictionary.Add throw.
                if (valueShowStr.Length == 2)
                {
                    double value = 0.0;
                    if (Double.TryParse(valueShowStr[0], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        valueLookupTable.Add(value, valueShowStr[1]);
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns lookup text when the table matches, otherwise the number formatted with decimals
        /// chosen by Scale.
        /// </summary>
        public string FormatAsStringNoUnit(double val, string customUnit = "")
        {
            if (valueLookupBitwise)
            {
                int intValue;
                // Bitwise mode ignores val and reads the current value again, which also marks the
                // sample as read.
                intValue = (customUnit == "") || (customUnit == null) ? (int)Value : (int)GetValue(customUnit);

                List<string> matches = new List<string>();

                // Only the low 16 bits are tested; with value 5 and table "1=A;4=C" the result is
                // "A, C".
                for (int i = 0; i < 16; i++)
                {
                    if ((intValue & (1 << i)) != 0)
                    {
                        foreach (var keyValue in valueLookupTable)
                        {
                            if (object.Equals(keyValue.Key, (double)(1 << i)))
                                matches.Add(keyValue.Value);
                        }
                    }
                }

                // With no set bit matched, a key of 0 supplies the text, otherwise the result is
                // empty.
                if (matches.Count == 0)
                {
                    foreach (var keyValue in valueLookupTable)
                    {
                        if (object.Equals(keyValue.Key, (double)0))
                            return keyValue.Value;
                    }

                    return "";
                }
                else
                {
                    retStrFormatAsStringNoUnit = "";
                    for (int i = 0; i < matches.Count; i++)
                    {
                        retStrFormatAsStringNoUnit += matches[i];

                        if (i != (matches.Count - 1))
                        {
                            retStrFormatAsStringNoUnit += ", ";
                        }
                    }

                    return retStrFormatAsStringNoUnit;
                }
            }
            else
            {
                // The match is exact, so with Scale 0.1 a display value of 1.0 looks up key 10.
                foreach (var keyValue in valueLookupTable)
                {
                    if (object.Equals(keyValue.Key, val / Scale))
                        return keyValue.Value;
                }
            }
            // Only these four exact scales get decimals; with Scale 0.01, 3.14159 becomes "3.14",
            // and any other scale rounds to a whole number.
            if (Scale == 0.1) retStrFormatAsStringNoUnit = String.Format("{0:0.0}", val);
            else
            if (Scale == 0.01) retStrFormatAsStringNoUnit = String.Format("{0:0.00}", val);
            else
            if (Scale == 0.001) retStrFormatAsStringNoUnit = String.Format("{0:0.000}", val);
            else
            if (Scale == 0.0001) retStrFormatAsStringNoUnit = String.Format("{0:0.0000}", val);
            else
                retStrFormatAsStringNoUnit = String.Format("{0:0}", val);

            // String.Format uses the current culture, so a comma decimal separator is turned into
            // a period.
            retStrFormatAsStringNoUnit = retStrFormatAsStringNoUnit.Replace(',', '.');
            return retStrFormatAsStringNoUnit;
        }

        public double Scale { get; set; }
        public double _MinValue;
        public double _MaxValue;

        /// <summary>
        /// The raw limit is stored and converted on each read, so the result follows the current
        /// converter.
        /// </summary>
        public double MinValue { get { return this.ValueConverter.ECUValueToDisplayValue(_MinValue, Scale, ""); } set { _MinValue = value; } }
        public double MaxValue { get { return this.ValueConverter.ECUValueToDisplayValue(_MaxValue, Scale, ""); } set { _MaxValue = value; } }

        public FenleLin.Helpers.IValueConverter ValueConverter = new FenleLin.Helpers.ValueConverterPassThrough();

        public int CustomNameIndex { get; private set; }
        public int RequstCounter { get; set; }

        /// <summary>
        /// Starts with a pass-through converter and empty user name and unit; a non-empty converter
        /// string replaces that converter after the lookup table is loaded.
        /// </summary>
        public RealtimeDataItem(int index, int group, string name, string unit, double scale, double minValue, double maxValue, int customNameIndex, string valueConverterStr, string lookupTableStr, List<string> units = null, bool androidValue = false)
        {
            this.Index = index;
            this.Group = group;
            this.Name = name;
            this.Unit = unit;
            this.Scale = scale;
            this.MinValue = minValue;
            this.MaxValue = maxValue;
            this.CustomNameIndex = customNameIndex;
            this.AndroidValue = androidValue;

            this.UserName = "";
            this.UserUnit = "";

            SetLookupTable(lookupTableStr);

            if (valueConverterStr != "")
                ValueConverter = FenleLin.Helpers.ValueConverters.CreateValueConverter(valueConverterStr);
            this.Units = units;
        }

        /// <summary>
        /// Set when a sample is stored and cleared when it is read through Value or
        /// GetValue(string).
        /// </summary>
        public bool valueSet = false;
        public void SetValueFromData(Int16 data, System.Guid id)
        {
            if (AndroidValue)
                return;

            // Index 21 is smoothed: the new value keeps 90 percent of the current converted value;
            // every other index uses the new sample alone.
            double avFactor = 0.0;

            if (Index == 21)
                avFactor = 0.9;

            // With TempValue 10, data 200 and Scale 0.1, index 21 stores 9 + 2 = 11, while other
            // indexes store 20.
            Value = (this.TempValue * avFactor) + (data * Scale * (1.0 - avFactor));
            // A sample still unread when the next one arrives is counted as missed.
            if (valueSet)
                displayedMissed++;
            valueSet = true;
        }
    }
}
