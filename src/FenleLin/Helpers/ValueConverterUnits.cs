/*
 * The unit converters ValueConverters hands out for speed, distance, pulses, volume and fuel
 * consumption. Like ValueConverterVolumeFlow, each reads its Units flag at call time, converts from
 * the ECU's metric unit when the flag is set and rounds to the decimals the scale gives.
 */
using System;
using FenleLin.Misc;

namespace FenleLin.Helpers
{
    /// <summary>
    /// km/h from the ECU, shown as mph (SpeedImperial) or knots (SpeedKnop, which wins).
    /// </summary>
    public class ValueConverterKMH2MPH : IValueConverter
    {
        /// <summary>
        /// The factor is read on each call, so a change of the unit flags takes effect at once, and
        /// knots win when both flags are set. For example, 100 km/h shows as 62.1371192 mph, or
        /// 53.9956803 kn, before rounding.
        /// </summary>
        static double Factor => Units.SpeedKnop ? 0.539956803 : Units.SpeedImperial ? 0.621371192 : 1.0;

        public Double DisplayValueToECUValue(double displayValue, double ECUScale)
        {
            // Dividing by the same factor undoes the display conversion. Both directions round, so
            // a value can drift when converted there and back: with one decimal, 100 km/h becomes
            // 62.1 mph and then 99.9 km/h.
            return Math.Round(displayValue / Factor, MiscStatic.GetDecimalsFromScale(ECUScale));
        }

        public Double ECUValueToDisplayValue(Double ECUValue, double DisplayScale, string unit = "")
        {
            return Math.Round(ECUValue * Factor, MiscStatic.GetDecimalsFromScale(DisplayScale));
        }

        public bool UnitValid()
        {
            return true;
        }

        /// <summary>
        /// The unit argument is ignored; the label is taken from Units.
        /// </summary>
        public String GetUnit(string unit = "")
        {
            return Units.SpeedUnit();
        }

        public String[] GetUnits(string unit = "")
        {
            return Units.SpeedUnits;
        }
    }

    /// <summary>
    /// Kilometres from the ECU, shown as miles when DistanceImperial is set.
    /// </summary>
    public class ValueConverterKM2Miles : IValueConverter
    {
        public Double DisplayValueToECUValue(double displayValue, double ECUScale)
        {
            // 0.621371192 is miles per kilometre, so miles are divided by it to get kilometres.
            // Without DistanceImperial the value is only rounded.
            return
                Units.DistanceImperial ?
                    Math.Round(displayValue / 0.621371192, MiscStatic.GetDecimalsFromScale(ECUScale)) :
                    Math.Round(displayValue, MiscStatic.GetDecimalsFromScale(ECUScale));
        }

        public Double ECUValueToDisplayValue(Double ECUValue, double DisplayScale, string unit = "")
        {
            // For example, 42.195 km times 0.621371192 gives about 26.2188 miles, which is 26.2
            // with one decimal.
            return
                Units.DistanceImperial ?
                    Math.Round(ECUValue * 0.621371192, MiscStatic.GetDecimalsFromScale(DisplayScale)) :
                    Math.Round(ECUValue, MiscStatic.GetDecimalsFromScale(DisplayScale));
        }

        public bool UnitValid()
        {
            return true;
        }

        public String GetUnit(string unit = "")
        {
            return Units.DistanceKMUnit();
        }

        public String[] GetUnits(string unit = "")
        {
            return Units.DistanceKMUnits;
        }
    }

    /// <summary>
    /// Metres from the ECU, shown as feet when DistanceImperial is set.
    /// </summary>
    public class ValueConverterMeter2Feet : IValueConverter
    {
        public Double DisplayValueToECUValue(double displayValue, double ECUScale)
        {
            return
                Units.DistanceImperial ?
                    Math.Round(displayValue / 3.2808399, MiscStatic.GetDecimalsFromScale(ECUScale)) :
                    Math.Round(displayValue, MiscStatic.GetDecimalsFromScale(ECUScale));
        }

        public Double ECUValueToDisplayValue(Double ECUValue, double DisplayScale, string unit = "")
        {
            // 3.2808399 is feet per metre, so 10 m shows as 32.808399 ft, or 32.8 with one
            // decimal.
            return
                Units.DistanceImperial ?
                    Math.Round(ECUValue * 3.2808399, MiscStatic.GetDecimalsFromScale(DisplayScale)) :
                    Math.Round(ECUValue, MiscStatic.GetDecimalsFromScale(DisplayScale));
        }

        public bool UnitValid()
        {
            return true;
        }

        public String GetUnit(string unit = "")
        {
            return Units.DistanceMUnit();
        }

        public String[] GetUnits(string unit = "")
        {
            return Units.DistanceMUnits;
        }
    }

    /// <summary>
    /// Pulses per km from the ECU, shown per mile when SpeedImperial is set (as its unit label).
    /// </summary>
    public class ValueConverterPulsesPerKM2PulsesPerMile : IValueConverter
    {
        /// <summary>
        /// Dividing pulses per mile by 1.609344, the kilometres in a mile, gives pulses per
        /// kilometre.
        /// </summary>
        public Double DisplayValueToECUValue(double displayValue, double ECUScale)
        {
            return
                Units.SpeedImperial ?
                    Math.Round(displayValue / 1.609344, MiscStatic.GetDecimalsFromScale(ECUScale)) :
                    Math.Round(displayValue, MiscStatic.GetDecimalsFromScale(ECUScale));
        }

        public Double ECUValueToDisplayValue(Double ECUValue, double DisplayScale, string unit = "")
        {
            // This multiplies by kilometres per mile, unlike the distance converters, because the
            // unit is per distance: 1000 pulses per km become 1609.344 pulses per mile.
            return
                Units.SpeedImperial ?
                    Math.Round(ECUValue * 1.609344, MiscStatic.GetDecimalsFromScale(DisplayScale)) :
                    Math.Round(ECUValue, MiscStatic.GetDecimalsFromScale(DisplayScale));
        }

        public bool UnitValid()
        {
            return true;
        }

        public String GetUnit(string unit = "")
        {
            return Units.PulsePerKMUnit();
        }

        public String[] GetUnits(string unit = "")
        {
            return Units.PulsePerKMUnits;
        }
    }

    /// <summary>
    /// Litres from the ECU, shown as US gallons when VolumeImperial is set.
    /// </summary>
    public class ValueConverterVolumeL : IValueConverter
    {
        public Double DisplayValueToECUValue(double displayValue, double ECUScale)
        {
            return
                Units.VolumeImperial ?
                    Math.Round(displayValue / 0.264172052, MiscStatic.GetDecimalsFromScale(ECUScale)) :
                    Math.Round(displayValue, MiscStatic.GetDecimalsFromScale(ECUScale));
        }

        public Double ECUValueToDisplayValue(Double ECUValue, double DisplayScale, string unit = "")
        {
            // 0.264172052 is US gallons per litre, so 50 L shows as 13.2086026 gal, or 13.21 with
            // two decimals.
            return
                Units.VolumeImperial ?
                    Math.Round(ECUValue * 0.264172052, MiscStatic.GetDecimalsFromScale(DisplayScale)) :
                    Math.Round(ECUValue, MiscStatic.GetDecimalsFromScale(DisplayScale));
        }

        public bool UnitValid()
        {
            return true;
        }

        public String GetUnit(string unit = "")
        {
            return Units.VolumeUnit();
        }

        public String[] GetUnits(string unit = "")
        {
            return Units.VolumeUnits;
        }
    }

    /// <summary>
    /// L/100km from the ECU, shown as US MPG (235.2146 / L/100km, both ways) when
    /// FuelConsumptionImperial is set; zero stays zero.
    /// </summary>
    public class ValueConverterFuelCons : IValueConverter
    {
        /// <summary>
        /// 235.214583 / x turns L/100km into MPG and MPG back into L/100km, because the formula is
        /// its own inverse: 8 L/100km gives 29.4018 MPG, which gives 8 again. Zero returns 0
        /// instead of dividing by zero.
        /// </summary>
        static double Invert(double value)
        {
            return value == 0 ? 0 : 235.214583 / value;
        }

        public Double DisplayValueToECUValue(double displayValue, double ECUScale)
        {
            // Because Invert is its own inverse, the same function serves this direction too. Only
            // the rounding differs: it uses the ECU scale here and the display scale in
            // ECUValueToDisplayValue.
            return
                Units.FuelConsumptionImperial ?
                    Math.Round(Invert(displayValue), MiscStatic.GetDecimalsFromScale(ECUScale)) :
                    Math.Round(displayValue, MiscStatic.GetDecimalsFromScale(ECUScale));
        }

        public Double ECUValueToDisplayValue(Double ECUValue, double DisplayScale, string unit = "")
        {
            return
                Units.FuelConsumptionImperial ?
                    Math.Round(Invert(ECUValue), MiscStatic.GetDecimalsFromScale(DisplayScale)) :
                    Math.Round(ECUValue, MiscStatic.GetDecimalsFromScale(DisplayScale));
        }

        public bool UnitValid()
        {
            return true;
        }

        public String GetUnit(string unit = "")
        {
            // The unit argument is ignored here as well; the label is taken from Units.
            return Units.FuelConsUnit();
        }

        public String[] GetUnits(string unit = "")
        {
            return Units.FuelConsUnits;
        }
    }
}
