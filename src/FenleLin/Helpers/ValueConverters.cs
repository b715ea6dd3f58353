/*
 * Maps a unit-class key, given as a string or a number, to a newly created IValueConverter on
 * every call. The numeric overload turns codes 1 to 3 into string keys and calls the string
 * overload, so both share one mapping, and an unknown key or code falls back to the pass-through
 * converter.
 */
using System;

namespace FenleLin.Helpers
{
	public class ValueConverters
	{
		/// <summary>
		/// Keys are matched case-sensitively with ==, so "Temp" or a null key falls through to
		/// pass-through; "speed" and "kmhper1000rpm" yield the same converter type.
		/// </summary>
		public static IValueConverter CreateValueConverter(string unitClass)
		{
			if (unitClass == "temp")
			{
				return new ValueConverterCelcius2Farenheit();
			}
			else if (unitClass == "tempRel")
			{
				return new ValueConverterCelcius2FarenheitRel();
			}
			else if (unitClass == "abspressure")
			{
				return new ValueConverterKPA2PSIG();
			}
			else if(unitClass == "pressureramp")
			{
				return new ValueConverterPressureRamp();
			}
			else if (unitClass == "relpressure")
			{
				return new ValueConverterKPARelative2PSIG();
			}
			else if (unitClass == "speed")
			{
				return new ValueConverterKMH2MPH();
			}
			else if (unitClass == "distanceKM")
			{
				return new ValueConverterKM2Miles();
			}
			else if (unitClass == "distanceM")
			{
				return new ValueConverterMeter2Feet();
			}
			else if (unitClass == "pulseperKM")
			{
				return new ValueConverterPulsesPerKM2PulsesPerMile();
			}
			else if (unitClass == "kmhper1000rpm")
			{
				return new ValueConverterKMH2MPH();
			}
			else if (unitClass == "volumeL")
			{
				return new ValueConverterVolumeL();
			}
			else if (unitClass == "flow")
			{
				return new ValueConverterVolumeFlow();
			}
			else if (unitClass == "fuelCons")
			{
				return new ValueConverterFuelCons();
			}
			else
			{
				return new ValueConverterPassThrough(); //Default Converter, No Conversion
			}
		}

		/// <summary>
		/// Code 0 and any code outside 1 to 3, such as 7 or -1, give the pass-through converter.
		/// </summary>
		public static IValueConverter CreateValueConverter(int unitClassNr)
		{
			if (unitClassNr == 0)
			{
				return new ValueConverterPassThrough();
			}
			else if (unitClassNr == 1)
			{
				return CreateValueConverter("temp");
			}
			else if (unitClassNr == 2)
			{
				return CreateValueConverter("abspressure");
			}
			else if (unitClassNr == 3)
			{
				return CreateValueConverter("relpressure");
			}
			
			return new ValueConverterPassThrough(); //Default Converter, No Conversion
		}
	}
}
