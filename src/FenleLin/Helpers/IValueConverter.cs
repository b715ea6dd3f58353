/*
 * Converts values between ECU and display scales and reports unit strings; the unit arguments are
 * optional.
 */
namespace FenleLin.Helpers
{
    public interface IValueConverter
    {
        double DisplayValueToECUValue(double displayValue, double ECUScale);

        double ECUValueToDisplayValue(double ECUValue, double DisplayScale, string unit = "");

        bool UnitValid();

        string GetUnit(string unit = "");
        string[] GetUnits(string unit = "");
    }
}
