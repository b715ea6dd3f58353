/*
 * Converts volume-flow values between ECU and display form, scaling by one fixed factor when
 * Units.VolumeImperial is set and rounding to the decimal count that MiscStatic derives from the
 * given scale.
 */
using System;
using FenleLin.Misc;

namespace FenleLin.Helpers
{
    public class ValueConverterVolumeFlow : IValueConverter
    {
        /// <summary>
        /// Divides by the factor when imperial is set, so a display value of 10 becomes about
        /// 37.854 before rounding; otherwise it only rounds.
        /// </summary>
        public Double DisplayValueToECUValue(double displayValue, double ECUScale)
        {
            return
                Units.VolumeImperial ?
                    Math.Round(displayValue / 0.264172052, MiscStatic.GetDecimalsFromScale(ECUScale)) :
                    Math.Round(displayValue, MiscStatic.GetDecimalsFromScale(ECUScale));
        }

        /// <summary>
        /// Inverse of DisplayValueToECUValue; the unit argument is not used.
        /// </summary>
        public Double ECUValueToDisplayValue(Double ECUValue, double DisplayScale, string unit="")
        {
            return
                Units.VolumeImperial ?
                    Math.Round(ECUValue * 0.264172052, MiscStatic.GetDecimalsFromScale(DisplayScale)) :
                    Math.Round(ECUValue, MiscStatic.GetDecimalsFromScale(DisplayScale));
        }

        public bool UnitValid()
        {
            return true;
        }

        public String GetUnit(string unit="")
        {
            return Units.FlowUnit();
        }

        public String[] GetUnits(string unit="")
        {
            return Units.FlowUnits;
        }
    }
}
