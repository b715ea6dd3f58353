/*
 * Two static arrays of 17 entries each, null until filled, hold warning texts and levels side by
 * side.
 */
namespace TalreRo
{
    public class GlobalWarnings
    {
        public static string[] WarningString = new string[17];
        public static string[] WarningLevel = new string[17];
    }
}
