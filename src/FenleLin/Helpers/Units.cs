/*
 * Holds app-wide unit choices as static flags and converts values between the ECU's metric units
 * and the units shown to the user. Each IValueConverter reads the flags at call time, so flipping
 * a flag changes every later conversion and unit label at once, with no per-converter state.
 * DisplayValueToECUValue turns user input back into ECU units, and ECUValueToDisplayValue turns
 * ECU readings into display units. Both round to the decimal places
 * MiscStatic.GetDecimalsFromScale gives for the scale passed in, and GetUnit and GetUnits report
 * the matching labels from Units.
 */
using System;
using Android.App;
using Xamarin.Essentials;

namespace FenleLin.Helpers
{
    public class Units
    {
        /// <summary>
        /// All flags start false, which selects the metric number and label everywhere.
        /// </summary>
        public static bool TemperatureImperial          = false;
        public static bool PressureImperial             = false;
        public static bool PressureBar                  = false;
        public static bool SpeedImperial                = false;
        public static bool SpeedKnop                    = false;
        public static bool VolumeImperial               = false;
        public static bool DistanceImperial             = false;
        public static bool FuelConsumptionImperial      = false;
        public static bool TimeImperial                 = false;

        public static String TemperatureUnit()
        {
            if (TemperatureImperial)
                return "°F";
            return "°C";
        }

        static public String PressureUnit(string unit = "")
        {
            // A non-empty unit argument is returned unchanged and overrides both pressure flags.
            if (unit != "")
                return unit;

            // Bar is checked before PSI, so when both flags are set the label is Bar, matching the
            // order ValueConverterKPA2PSIG uses to pick the number.
            if (PressureBar)
            {
                return "Bar";
            }

            if (PressureImperial)
                return "PSI";
            return "kPa";
        }


        public static String PressureRampUnit()
        {
            if (PressureImperial)
                return "PSI/sec";
            return "kPa/sec";
        }

        public static String SpeedUnit()
        {
            // Knot wins over mph when both speed flags are set.
            if(SpeedKnop)
                return "Knot";
            if (SpeedImperial)
                return "mph";
            return "km/h";
        }

        public static String VolumeUnit()
        {
            if (VolumeImperial)
                return "gal";
            return "L";
        }

        /// <summary>
        /// Flow labels follow VolumeImperial, the same flag that controls volume.
        /// </summary>
        public static String FlowUnit()
        {
            if (VolumeImperial)
                return "gal/h";
            return "L/h";
        }

        public static String FuelConsUnit()
        {
            if (FuelConsumptionImperial)
                return "MPG";
            return "L/100km";
        }

        public static String DistanceKMUnit()
        {
            if (DistanceImperial)
                return "mi";
            return "km";
        }

        public static String DistanceMUnit()
        {
            if (DistanceImperial)
                return "ft";
            return "m";
        }

        /// <summary>
        /// Pulse and per-1000rpm labels follow SpeedImperial, not DistanceImperial.
        /// </summary>
        public static String PulsePerKMUnit()
        {
            if (SpeedImperial)
                return "pulses/mile";
            return "pulses/km";
        }

        public static String KMHPer1000RPMUnit()
        {
            if (SpeedImperial)
                return "mph / 1000rpm";
            return "km/h / 1000rpm";
        }

        /// <summary>
        /// Each array holds the imperial label at index 0 and the metric label at index 1.
        /// </summary>
        public static string[] TemperatureUnits         = new String[] { "°F", "°C" };
        public static string[] PressureUnits            = new String[] { "PSI", "kPa" };
        public static string[] PressureRampUnits        = new String[] { "PSI/sec", "kPa/sec" };
        public static string[] SpeedUnits               = new String[] { "mph", "km/h" };
        public static string[] VolumeUnits              = new String[] { "gal", "L" };
        public static string[] FlowUnits                = new String[] { "gal/h", "L/h" };
        public static string[] FuelConsUnits            = new String[] { "MPG", "L/100km" };
        public static string[] DistanceKMUnits          = new String[] { "mi", "km" };
        public static string[] DistanceMUnits           = new String[] { "ft", "m" };
        public static string[] PulsePerKMUnits          = new String[] { "pulses/mile", "pulses/km" };
        public static string[] KMHPer1000RPMUnits       = new String[] { "mph / 1000rpm", "km/h / 1000rpm" };
    }

    /// <summary>
    /// Applies no unit change: values are only rounded, UnitValid reports false, and the unit label
    /// and list are empty.
    /// </summary>
    public class ValueConverterPassThrough : IValueConverter
    {
        public double DisplayValueToECUValue(double displayValue, double ECUScale)
        {
            return Math.Round(displayValue, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(ECUScale));
        }

        public double ECUValueToDisplayValue(double ECUValue, double DisplayScale, string unit = "")
        {
            return Math.Round(ECUValue, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));
        }

        public bool UnitValid()
        {
            return false;
        }

        public string[] GetUnits(string unit = "")
        {
            return new string[] { };
        }

        public string GetUnit(string unit = "")
        {
            return "";
        }
    }

    /// <summary>
    /// Converts absolute temperatures; ECU values are in °C, and display values follow
    /// TemperatureImperial.
    /// </summary>
    public class ValueConverterCelcius2Farenheit : IValueConverter
    {
        public double DisplayValueToECUValue(double displayValue, double ECUScale)
        {
            if (!Units.TemperatureImperial)
                return Math.Round(displayValue, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(ECUScale));

            // Example with TemperatureImperial set: a display value of 212 °F gives (212 - 32) /
            // 1.8 = 100 °C before rounding.
            return Math.Round((displayValue - 32.0) / 1.8, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(ECUScale));
        }

        public double ECUValueToDisplayValue(double ECUValue, double DisplayScale, string unit)
        {
            if (!Units.TemperatureImperial)
                return Math.Round(ECUValue, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));

            // Example: ECU 100 °C shows as 100 * 1.8 + 32 = 212 °F.
            return Math.Round((ECUValue * 1.8) + 32.0, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));
        }

        public bool UnitValid()
        {
            return true;
        }

        public string[] GetUnits(string unit)
        {
            return Units.TemperatureUnits;
        }

        public string GetUnit(string unit = "")
        {
            return Units.TemperatureUnit();
        }
    }


    /// <summary>
    /// Converts temperature differences, so only the 1.8 scale applies and the 32 degree offset is
    /// left out: a 10 °C rise shows as 18 °F.
    /// </summary>
    public class ValueConverterCelcius2FarenheitRel : IValueConverter
    {
        public double DisplayValueToECUValue(double displayValue, double ECUScale)
        {
            if (!Units.TemperatureImperial)
                return Math.Round(displayValue, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(ECUScale));

            return Math.Round(displayValue / 1.8, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(ECUScale));
        }

        public double ECUValueToDisplayValue(double ECUValue, double DisplayScale, string unit = "")
        {
            if (!Units.TemperatureImperial)
                return Math.Round(ECUValue, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));

            return Math.Round((ECUValue * 1.8), FenleLin.Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));
        }

        public bool UnitValid()
        {
            return true;
        }

        public string[] GetUnits(string unit = "")
        {
            return Units.TemperatureUnits;
        }

        public string GetUnit(string unit = "")
        {
            return Units.TemperatureUnit();
        }
    }


    /// <summary>
    /// Converts pressure rates between kPa/sec on the ECU side and PSI/sec for display, using
    /// 6.89475728 kPa per PSI with no offset; 10 PSI/sec entered becomes 68.9 kPa/sec.
    /// </summary>
    public class ValueConverterPressureRamp : IValueConverter
    {
        public double DisplayValueToECUValue(double displayValue, double ECUScale)
        {
            if (!Units.PressureImperial)
                return Math.Round(displayValue, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(ECUScale));

            return Math.Round(displayValue * 6.89475728, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(ECUScale));
        }

        public double ECUValueToDisplayValue(double ECUValue, double DisplayScale, string unit = "")
        {
            if (!Units.PressureImperial)
                return Math.Round(ECUValue, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));

            return Math.Round(ECUValue / 6.89475728, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));
        }

        public bool UnitValid()
        {
            return true;
        }

        public string GetUnit(string unit = "")
        {
            return Units.PressureRampUnit();
        }

        public string[] GetUnits(string unit = "")
        {
            return Units.PressureRampUnits;
        }
    }

    /// <summary>
    /// Converts absolute kPa from the ECU to a display pressure that is gauge PSI, bar or plain
    /// kPa.
    /// </summary>
    public class ValueConverterKPA2PSIG : IValueConverter
    {
        public double DisplayValueToECUValue(double displayValue, double ECUScale)
        {
            // Entered bar is taken back the way ECUValueToDisplayValue shows it: 1.5 bar gives
            // 1.5 * 100 + 100 = 250 kPa.
            if (Units.PressureBar)
                return Math.Round(displayValue * 100.0 + 100.0, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(ECUScale));

            if (!Units.PressureImperial)
                return Math.Round(displayValue, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(ECUScale));

            // Entered PSI is gauge pressure, so 101.32500411216164 kPa of atmosphere is added
            // after scaling: 14.5 PSI gives 14.5 * 6.89475728 + 101.325 ≈ 201.3 kPa.
            return Math.Round(displayValue * 6.89475728 + 101.32500411216164, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(ECUScale));
        }

        public double ECUValueToDisplayValue(double ECUValue, double DisplayScale, string unit = "")
        {
            // An explicit "Bar" unit is honoured first, even when the PressureBar flag is off, so
            // one gauge can show bar while others do not.
            if (unit != null && unit != "" && unit == "Bar")
                return Math.Round((ECUValue - 100.0) / 100.0, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(DisplayScale) + 1);

            if (Units.PressureBar)
            {
                // Bar output subtracts 100 kPa and divides by 100 kPa per bar, keeping one decimal
                // place more than the scale gives: ECU 250 kPa shows as 1.5 bar.
                return Math.Round((ECUValue - 100.0) / 100.0, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(DisplayScale) + 1);
            }

            if (!Units.PressureImperial)
                return Math.Round(ECUValue, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));

            // Gauge PSI: ECU 200 kPa gives (200 - 101.325) / 6.89475728 ≈ 14.31 PSI.
            return Math.Round((ECUValue - 101.32500411216164) / 6.89475728, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));
        }

        public bool UnitValid()
        {
            return true;
        }

        /// <summary>
        /// The unit argument passes through to PressureUnit, so a "Bar" argument yields the Bar
        /// label that ECUValueToDisplayValue used for the number.
        /// </summary>
        public string GetUnit(string unit = "")
        {
            return Units.PressureUnit(unit);
        }

        public string[] GetUnits(string unit = "")
        {
            return Units.PressureUnits;
        }
    }

    /// <summary>
    /// Handles pressures the ECU already reports relative to atmosphere, so no atmospheric offset
    /// is added or removed.
    /// </summary>
    public class ValueConverterKPARelative2PSIG : IValueConverter
    {
        public double DisplayValueToECUValue(double displayValue, double ECUScale)
        {
            if (Units.PressureBar)
                return Math.Round(displayValue * 100.0, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(ECUScale));

            if (!Units.PressureImperial)
                return Math.Round(displayValue, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(ECUScale));

            return Math.Round(displayValue * 6.89475728, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(ECUScale));
        }

        public double ECUValueToDisplayValue(double ECUValue, double DisplayScale, string unit = "")
        {
            if (unit == "Bar" || Units.PressureBar)
            {
                // Relative kPa to bar is a plain divide by 100 with one extra decimal place: 150
                // kPa shows as 1.5 bar.
                return Math.Round(ECUValue / 100.0, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(DisplayScale) + 1);
            }

            if (!Units.PressureImperial)
                return Math.Round(ECUValue, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));

            return Math.Round(ECUValue / 6.89475728, FenleLin.Misc.MiscStatic.GetDecimalsFromScale(DisplayScale));
        }

        public bool UnitValid()
        {
            return true;
        }

        public string GetUnit(string unit = "")
        {
            return Units.PressureUnit(unit);
        }

        public string[] GetUnits(string unit = "")
        {
            return Units.PressureUnits;
        }
    }

}
