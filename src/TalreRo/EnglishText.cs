/*
 * Supplies the fixed English wording for every user-facing text that ILanguage requires, one
 * read-only property per text. It holds no fields, so reading a property has no side effects. Most
 * properties return a constant literal. OldECUMessage and NewAppVersionTitle are built on each
 * read from global values, so they always show the numbers current at the time of the call. Some
 * texts carry {{...}} tokens or deliberate leading, trailing or embedded line breaks and spaces
 * that callers depend on, so edits must keep them.
 */
using System;
using System.Linq;

namespace TalreRo
{
    /// <summary>
    /// Stateless implementation of ILanguage, so one instance can be shared freely. Adding a member
    /// to ILanguage forces a matching property here and a forwarding property in GlobalTexts,
    /// because both classes implement the interface.
    /// </summary>
    public class EnglishText : ILanguage
    {
        /// <summary>
        /// Returning Name means string conversion of this object, such as interpolation or a
        /// control that displays items through ToString, shows "English" instead of the type name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        /// <summary>
        /// Fixed identifier for this language. GlobalTexts does not forward Name, so this is the
        /// only place the value "English" comes from.
        /// </summary>
        public string Name { get { return "English"; } }
        /// <summary>
        /// Each "\n\n" pair puts a blank line between paragraphs of the permission text. Keep the
        /// escape sequences when rewording.
        /// </summary>
        public string LocationPermission { get { return "This app collects location data to enable the GPS speedometer even when the app is closed or not in use. \n\n- We do not collect information from or about you. \n- We do not get or use your information. \n\nPlease visit 'www.gaugeapp.example/android_privacy_policy' for our Android privacy policy. \nI have read and agree to the privacy policy and allow access to my GPS location"; } }
        /// <summary>
        /// Verbatim string: the two line breaks and the leading indentation spaces of the next two
        /// source lines are part of the displayed text. Re-indenting this code therefore changes
        /// the message.
        /// </summary>
        public string BluetoothPermisson { get { return @"This app needs bluetooth connection to work properly, do you want to open settings and give MDash permission to use bluetooth?
                            When you are done you need to press the ´...´ dots next to the settings tab to connect you device again.
                            Press NO if you only use it for demo mode"; } }
        public string BluetoothNotSupported { get { return "Error: Device does not support Bluetooth!"; } }

        public string ReachedMaxAllowedRTValueInLogger { get { return "You have reached the maximum allowed amount of RealTime Data values"; } }

        /// <summary>
        /// The {{names}} token is left as literal text. It is not a string.Format escape, so the
        /// braces stay doubled. A caller must replace the token, and any rewording must keep it
        /// spelled exactly this way.
        /// </summary>
        public string SameBluetoothButtonMultiple { get { return "You are using the same bluetooth button on multiple switches ({{names}}). Look over your switches, this can cause problems!"; } }//{{names}}
        public string SameBluetoothButton { get { return "Bluetoothswitch already in use!"; } }
        public string ConfigureInterfaceText { get { return "Long press to configure your interface"; } }

        public string RemoveErrorCodes { get { return "Error codes (long press to clear):"; } }
        public string NoErrorCodes { get { return "No error codes"; } }
        /// <summary>
        /// Rebuilt on every read from the firmware version held on Activity1.act and the required
        /// version in GlobalVars. Replace turns a comma decimal separator into a dot: a version
        /// whose ToString gives "2,5" appears as "2.5". The same conversion is applied to the
        /// required version.
        /// </summary>
        public string OldECUMessage { get { return "ECU firmware to old (" + Activity1.act.EcuFWVersion.ToString().Replace(',', '.') + ").\n Please update your ECU to " + GlobalVars.RequiredECUFirmware.ToString().Replace(',', '.') + " or higher."; } }
        /// <summary>
        /// Both {{active}} and {{maxActive}} remain literal for the caller to substitute. For
        /// example, replacing them with 12 and 10 makes the tail read "Usage: (12/10)".
        /// </summary>
        public string OverMaxRTValuesMessage { get { return "You currently use more than the recommended RealTime Data values for best performance, so please remove a few to eliminate this annoying popup. Usage: ({{active}}/{{maxActive}})"; } } //has variables
        public string OverMaxRTValuesMessageTitle { get { return "Bluetooth communication warning"; } }
        public string DeleteButtonText { get { return "Delete"; } }
        public string MoveButtonText { get { return "Move"; } }
        public string EditButtonText { get { return "Edit..."; } }
        public string ResetMinMaxButtonText { get { return "Reset all min/max values"; } }
        public string EditItemTitle { get { return "Edit item"; } }
        public string AddItemTitle { get { return "Add item"; } }


        public string AddValueTextText { get { return "Value text"; } }
        public string AddGaugeText { get { return "Gauge"; } }

        public string AddLinearGauge { get { return "Linear Gauge"; } }
        public string AddSwitchTitle { get { return "Switch"; } }
        public string AddClockTitle { get { return "Clock"; } }
        public string AddWarningLightTitle {  get { return "Warning Light"; } }
        public string AddShiftLightTitle { get { return "Shift Light"; } }


        /// <summary>
        /// ShowMinMax and ShowMinMaxTitle return the same words but are separate interface members,
        /// so changing one leaves the other untouched.
        /// </summary>
        public string ShowMinMax { get { return "Show Min/Max"; } }
        public string IncludeAdvancedValues { get { return "Include advanced values"; } }
        public string ApplyButtonText { get { return "Apply"; } }
        public string SizeTitle { get { return "Size:"; } }
        public string SizeText { get { return "Select item size"; } }
        public string RTValueTitle { get { return "Value:"; } }
        public string RTValueText { get { return "Select RealTime Data value"; } }
        public string RangeMinTitle { get { return "Range min:"; } }
        public string RangeMaxTitle { get { return "Range max:"; } }
        public string ShowGhostMaxTitle { get { return "Show Ghost Max"; } }
        public string ShowGhostMinTitle { get { return "Show Ghost Min"; } }
        public string ShowRevLimitTitle { get { return "Show Rev-Limit"; } }
        public string StepCountTitle { get { return "Step count:"; } }
        public string ScaleTitle { get { return "Scale:"; } }
        public string ScaleText { get { return "Select value scaling"; } }
        public string RedlineTitle { get { return "Redline:"; } }
        public string RedlineValueTitle { get { return "Redline value:"; } }
        public string RedlineSelectTitle { get { return "Select Redline"; } }
        public string RedlineNoneText { get { return "None"; } }
        public string RedlineLowText { get { return "Low"; } }
        public string RedlineHighText { get { return "High"; } }
        public string ColorTitle { get { return "Color:"; } }
        public string ColorInfillText { get { return "Select infill color"; } }
        public string CustomUnitText { get { return "Select custom unit"; } }
        public string CustomUnitTitle { get { return "Custom Unit:"; } }
        public string ShowMinMaxTitle { get { return "Show Min/Max"; } }
        public string SwitchFunctionText { get { return "Select switch function"; } }
        public string SwitchFunctionTitle { get { return "Function:"; } }
        public string SwitchReturnText { get { return "Return to off after (ms):"; } }
        public string SwitchTouchControlText { get { return "Touch control disabled (uses the ECU RT-value)"; } }
        public string LambdaTargetNeedle { get { return "Show lambda target needle"; } }
        public string SelectItemText { get { return "Please select item"; } }
        /// <summary>
        /// Same wording as RTValueText, yet a separate member. Editing one does not update the
        /// other.
        /// </summary>
        public string SelectItemTextLog { get { return "Select RealTime Data value"; } }
        /// <summary>
        /// The trailing space separates this label from whatever is appended after it, so removing
        /// it would run the two together.
        /// </summary>
        public string WarningSystemText { get { return "Warning system CH "; } }
        public string DismissButtonText { get { return "Dismiss"; } }
        public string SaveAndConnectButton { get { return "Save and connect"; } }
        public string SelectLanguageText { get { return "Select language"; } }
        public string SelectLanguageTitle { get { return "Language:"; } }
        public string PreferredRotationTitle { get { return "Preferred rotation:"; } }
        public string PreferredRotationText { get { return "Select preferred rotation"; } }
        public string BeforeRevlimitText { get { return "RPM before actual RevLimit RPM"; } }
        public string BeforeRevlimitTitle { get { return "RPM before actual RevLimit RPM:"; } }
        public string EnableShiftlight { get { return "Enable ShiftLight feature"; } }
        public string EnableFlashWarning { get { return "Enable background flash during warnings"; } }
        public string ConnectStartup { get { return "Connect on startup"; } }
        /// <summary>
        /// The leading "\n" is part of the text and puts an empty line above the label wherever it
        /// is shown.
        /// </summary>
        public string TargetECU { get { return "\nTarget ECU (search+pair, using Android settings):"; } }
        public string ChooseShiftLightTypeTitle { get { return "Shift light type"; } }
        public string ChooseShiftLightTypeText { get { return "Select shift light type"; } }
        public string ChooseShiftLightDirectionTitle { get { return "Shift light direction"; } }
        public string ChooseShiftLightDirectionText { get { return "Select shift light direction"; } }
        /// <summary>
        /// Despite the naming, the second value is labelled inner and the first value,
        /// FristRTValueTitle, is labelled outer. Keep that pairing when translating.
        /// </summary>
        public string SecondRTValueTitle { get { return "Inner value:"; } }
        public string FristRTValueTitle { get { return "Outer value:"; } }
        /// <summary>
        /// Concatenated on every read, so the title always carries the current value of
        /// GlobalVars.MDashVersionOnGooglePlay rather than the value at startup.
        /// </summary>
        public string NewAppVersionTitle { get { return "New version! Changelog for " + GlobalVars.MDashVersionOnGooglePlay; } }
        public string ResetGraphText { get { return "Reset graphs"; } }
        public string RemoveLoggingChannelsText { get { return "Remove all logging channels"; } }
        public string ExportResetLogTextEnabled { get { return "Export and reset log"; } }
        /// <summary>
        /// The "\r\n" splits the disabled label onto two lines. The enabled label above has only
        /// one line.
        /// </summary>
        public string ExportResetLogTextDisabled { get { return "Export and reset log\r\n(Enabled when paused)"; } }
        public string AmountOfDatapointsTitle { get { return "Amount of datapoints"; } }
        public string DatapointsSize { get { return "Select size"; } }
        public string LoggerGUISizeTitle { get { return "Dashboard arear"; } }
        public string LoggerSettingTitle { get { return "Logger settings"; } }
        public string AddIconTitle { get { return "Symbol"; } }
        /// <summary>
        /// Labels ending in ": " here and below expect a value or control to follow them directly.
        /// The trailing space keeps the two apart.
        /// </summary>
        public string ChooseSymbolText { get { return "Symbol: "; } }
        public string ChooseSymbolTitle { get { return "Choose symbol"; } }
        public string ChooseConditionTitle { get { return "Choose Condition"; } }
        public string ChooseConditionText { get { return "Condition: "; } }
        public string ChooseThresholdText { get { return "Threshold: "; } }
        public string ApperanceTitle {  get { return "Appearance: "; } }
        public string ChoosePassiveColorText { get { return "Passive color: "; } }
        public string ChooseActiveColorText { get { return "Active color: "; } }
        public string HidebackgroundText { get { return "Hide background: "; } }
        public string HideBorderText { get { return "Hide border: "; } }
        public string AddValueMapper { get { return "Value Mapper"; } }
        public string SettingTitle { get { return "Settings"; } }
        public string SymbolSettingText { get { return "Symbol settings: "; } }
        public string UseSymbolText { get { return "Use symbol"; } }
        public string ChooseLowStateColor { get { return "Low state color:"; } }
        public string ChooseNormalStateColor { get { return "Normal state color:"; } }
        public string ChooseWarningStateColor { get { return "Warning state color:"; } }
        public string TurnOnAfterText { get { return "Turn On After (ms):"; } }
        public string TurnOffAfterText { get { return "Turn Off After (ms):"; } }
        public string ChooseWarningText {  get { return "Warning Text:";  } }
        public string ChooseLowstateText { get { return "Low state Text:"; } }
        public string EnableOnSweepConnect { get { return "Gauge sweep on connect"; } }
        public string ColorSettings { get { return "Color settings"; } }
        public string AddItemIndicatorsTitle { get { return "Indicators"; } }
        public string ChooseHighAreaColor { get { return "High area color: "; } }
        public string ChooseOperatingAreaColor { get { return "Operating area color: "; } }
        public string ChooseLowAreaColor { get { return "Low area color: "; } }
        public string OperatingareaTitle { get { return "Operating Area: "; } }
        /// <summary>
        /// Padded with a space on both sides because it is placed between two values. For example,
        /// "1000" + " to " + "3000" gives "1000 to 3000".
        /// </summary>
        public string OperatingareaToText { get { return " to "; } }
        public string TransitionText { get { return "Transition value: "; } }
        public string AddItemGaugesTitle { get { return "Gauges"; } }
        public string AddItemInteractiveTitle { get { return "Interactive"; } }
        /// <summary>
        /// Last member of the interface set. New texts need a matching entry in ILanguage and a
        /// forwarder in GlobalTexts as well as a property here.
        /// </summary>
        public string UseAsGearIndicator { get { return "Use as gear indicator"; } }
    }
}
