/*
 * Static values shared across the app: display and shift-light settings, warning flags, limits on
 * real-time values, the active text set and a changelog string. As static fields, every reader
 * sees and can change the same values, and their initializers run once before the class is first
 * used. The changelog is one string of version blocks, each followed by empty lines as its own
 * comment requires.
 */
using TalreRo.Settings;
using System.Collections.Generic;

namespace TalreRo
{
    public class GlobalVars
    {
        public static string MDashVersionOnGooglePlay = "1.73";
        public static double RequiredECUFirmware = 1.154;
        public static bool shiftLightEnable = false;
        public static short ShiftlightMode = 0; //0: ShiftLight, 1:ShiftBar
        public static int ShiftLightColorMode = 0;
        public static int RotationConfig = 0;
        public static int shiftLightBeforeRPMlimit = 500;
        public static int ultimeShiftLightRPM = 8000;
        public static bool warningLightEnable = false;
        public static bool warningActive = false;
        /// <summary>
        /// Has no initializer, so it stays null until some caller assigns it.
        /// </summary>
        public static DashColorSettings DashColorSettings;
        public static int MaxRTValues = 35;
        /// <summary>
        /// Also has no initializer, so it is null until code in this assembly sets it; only that
        /// code can, through the internal setter.
        /// </summary>
        public static List<int> CurrentActiveRT { get; internal set; }
        public static bool ShowBTWarning = false;
        /// <summary>
        /// Starts with the English text set; reassigning it switches the texts for every reader at
        /// once.
        /// </summary>
        public static GlobalTexts Texts = new GlobalTexts(new EnglishText());
        public static bool OnConnectSweep = false;

        //Changelog
        public static string Changelog = "Added:\r\n" + //You MUST have empty lines between every version and the ChangeLog text
            "1.73 (2025-04-19)\r\n" +
            "Fix for symbol colors that were not saved in the release version." +
            "\r\n\r\n\r\n" +
            "1.72 (2025-04-17)\r\n" +
            "- Performance optimization.\r\n" +
            "- Removed old firmware dialog, replaced with a toastmessage.\r\n" +
            "- Fix for Bluetooth connectivity issues." +
            "\r\n\r\n" +
            "1.71 (2025-04-15)\r\n" +
            "- Performance optimization.\r\n" +
            "- Added MTune 1.154 RealTime Data values.\r\n" +
            "- Added a FPS (Frames per second) Android value.\r\n" +
            "- Added a DPS (Data per second) from the ECU Android value.\r\n" +
            "- Added Knot as a new speed unit.\r\n" +
            "- Added new symbol item with state conditions.\r\n" +
            "- Added symbol option for the button switches with visual feedback.\r\n" +
            "- New Value mapper item, to convert a RealTime Data value to any text.\r\n" +
            "- New multicolor option for the LinearGauge allows you to choose between three colors to represent the state of a RealTime Data value.\r\n" +
            "- Larger gear indication with PRND + gear indication.\r\n" +
            "- All input fields now support negative values.\r\n" +
            "- Added a new gauge sweep option when the ECU connected.\r\n" +
            "- All Menus reorganized.\r\n" +
            "- The minimum Android version is now Android 6 (was 5.0).\r\n" +
            "- Fixed the bar unit to display correctly.\r\n" +
            "- Fixed a bug where switch states didn't load correctly.\r\n" +
            "\r\n" +
            "1.70 (2024-11-29)\r\n" +
            "Added a new Shift Light Bar.\r\n" +
            "Added MTune 1.152 RealTime Data values.\r\n" +
            "Added optional current revlimit needle in the Gauge, when displaying engine RPM.\r\n" +
            "Added optional second RealTime Data value inside a Gauge to be displayed.\r\n" +
            "Added optional needles for the Gauge.\r\n" +
            "Added optional inside and outside glow/shadows of Gauges.\r\n" +
            "Added more sizes for Warning light.\r\n" +
            "Added a low state warning/color on Warning light when using the or condition.\r\n" +
            "New displayed unit settings to be able to mix metric/imperial units.\r\n" +
            "Increased the recommended maximum RealTime Data values from 25 to 35 and the actual used added to the warning display.\r\n" +
            "Changed the RealTime Data position in the LinearGauge.\r\n" +
            "UI modernization of buttons and dropdown menus.\r\n" +
            "Added the yellow color option for the LinearGauge.\r\n" +
            "Added Show Min/Max on the Text Value item.\r\n" +
            "Added color option for the visual customization.\r\n" +
            "Added a popup changelog displayed after an update.\r\n" +
            "Fixed a color issue in the LinearGauge (used RealTime Data value).\r\n" +
            "Fixed an issue where the border color setting was not applied to the Warning light.\r\n" +
            "Fixed a startup issue if the app was started in portrait mode, it was displayed in landscape mode.\r\n" +
            "Fixed the issue where it was impossible to swipe to the next screen from the Live log tab.\r\n" +
            "Fixed an issue where lookup data was not displayed properly for RealTime Data values.\r\n" +
            "\r\n";

        /// <summary>
        /// Held as a double like RequiredECUFirmware, so comparisons against it are numeric: 1.16
        /// counts as above 1.151.
        /// </summary>
        public static double UseExtraButtons_RequiredECUFirmware = 1.151;

        /// <summary>
        /// A fixed list of 13 numbers; only the reference is static, so the array contents can
        /// still be changed in place by any caller.
        /// </summary>
        public static int[] lambdaIndexList = { 5, 110, 111, 34, 365, 821, 831, 841, 851, 861, 871, 881, 891 };

        /// <summary>
        /// Both flags start false on every run, since nothing here stores them between runs.
        /// </summary>
        public static bool NewAppVersion = false;
        public static bool ShowChangelog = false;
    }
}
