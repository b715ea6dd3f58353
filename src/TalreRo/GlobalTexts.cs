/*
 * Routes every text lookup through one swappable ILanguage object. Callers read texts from a
 * GlobalTexts instance and never need to know which language is active. The constructor stores the
 * starting language, and SetLanguage replaces it later. Every property except Name reads the
 * stored language on each call and returns its value unchanged, so a switch takes effect on the
 * next read without rebuilding anything. The stored reference is the only state the class holds.
 */
namespace TalreRo
{
    /// <summary>
    /// Implements ILanguage itself, so it can be passed anywhere a concrete language is expected.
    /// Every member except Name is a pass-through.
    /// </summary>
    public  class GlobalTexts : ILanguage
    {
        /// <summary>
        /// The one piece of state, assigned by the constructor and by SetLanguage. Every getter
        /// dereferences it on each call, so if it is null, every forwarded property throws
        /// NullReferenceException when read.
        /// </summary>
        ILanguage CurrentLanguage;
        /// <summary>
        /// The argument must be a concrete language, not this wrapper or another wrapper pointing
        /// back at it. Otherwise each forwarded getter would call itself until the stack overflows.
        /// </summary>
        public GlobalTexts( ILanguage language)
        {
            this.CurrentLanguage = language;
        }
        /// <summary>
        /// Returns its own fixed value rather than the current language's Name, so reading Name
        /// here never reveals which language is active.
        /// </summary>
        public string Name { get { return "GlobalTexts"; } }
        /// <summary>
        /// Only swaps the reference; no texts are copied. Every holder of this instance sees the
        /// new language on its next property read. Strings already fetched and shown stay in the
        /// old language until they are read again.
        /// </summary>
        public void SetLanguage(ILanguage language)
        {
            CurrentLanguage = language;
        }
        /// <summary>
        /// Forwarding pattern used by all members below: the current language's value is returned
        /// as is, with no fallback and no caching.
        /// </summary>
        public string LocationPermission { get { return CurrentLanguage.LocationPermission; } }
        public string BluetoothPermisson { get { return CurrentLanguage.BluetoothPermisson; } }
        public string BluetoothNotSupported { get { return CurrentLanguage.BluetoothNotSupported; } }

        public string ReachedMaxAllowedRTValueInLogger { get { return CurrentLanguage.ReachedMaxAllowedRTValueInLogger; } }
        /// <summary>
        /// Placeholder tokens pass through untouched. Substituting them is left to the code that
        /// receives the string.
        /// </summary>
        public string SameBluetoothButtonMultiple { get { return CurrentLanguage.SameBluetoothButtonMultiple; } }//{{names}}
        public string SameBluetoothButton { get { return CurrentLanguage.SameBluetoothButton; } }
        public string ConfigureInterfaceText { get { return CurrentLanguage.ConfigureInterfaceText; } }

        public string RemoveErrorCodes { get { return CurrentLanguage.RemoveErrorCodes; } }
        public string NoErrorCodes { get { return CurrentLanguage.NoErrorCodes; } }
        /// <summary>
        /// Because the forward reads the property anew each time, a computed text like this one is
        /// rebuilt from current values on every access. Storing the returned string would freeze
        /// the version numbers it contains.
        /// </summary>
        public string OldECUMessage { get { return CurrentLanguage.OldECUMessage; } }
        /// <summary>
        /// The {{active}} and {{maxActive}} tokens arrive unsubstituted, exactly as the current
        /// language wrote them.
        /// </summary>
        public string OverMaxRTValuesMessage { get { return CurrentLanguage.OverMaxRTValuesMessage; } } //has variables
        public string OverMaxRTValuesMessageTitle { get { return CurrentLanguage.OverMaxRTValuesMessageTitle; } }
        public string DeleteButtonText { get { return CurrentLanguage.DeleteButtonText; } }
        public string MoveButtonText { get { return CurrentLanguage.MoveButtonText; } }
        public string EditButtonText { get { return CurrentLanguage.EditButtonText; } }
        public string ResetMinMaxButtonText { get { return CurrentLanguage.ResetMinMaxButtonText; } }
        public string EditItemTitle { get { return CurrentLanguage.EditItemTitle; } }
        public string AddItemTitle { get { return CurrentLanguage.AddItemTitle; } }
        public string ShowMinMax { get { return CurrentLanguage.ShowMinMax; } }
        /// <summary>
        /// Member order here differs from EnglishText. Interface members are matched by name, so
        /// order carries no meaning.
        /// </summary>
        public string UseAsGearIndicator { get { return CurrentLanguage.UseAsGearIndicator; } }
        public string IncludeAdvancedValues { get { return CurrentLanguage.IncludeAdvancedValues; } }
        public string ApplyButtonText { get { return CurrentLanguage.ApplyButtonText; } }
        public string SizeTitle { get { return CurrentLanguage.SizeTitle; } }
        public string RTValueTitle { get { return CurrentLanguage.RTValueTitle; } }
        public string SecondRTValueTitle { get { return CurrentLanguage.SecondRTValueTitle; } }
        public string RangeMinTitle { get { return CurrentLanguage.RangeMinTitle; } }
        public string RangeMaxTitle { get { return CurrentLanguage.RangeMaxTitle; } }
        public string ShowGhostMaxTitle { get { return CurrentLanguage.ShowGhostMaxTitle; } }
        public string ShowGhostMinTitle { get { return CurrentLanguage.ShowGhostMinTitle; } }
        public string ShowRevLimitTitle { get { return CurrentLanguage.ShowRevLimitTitle; } }
        public string StepCountTitle { get { return CurrentLanguage.StepCountTitle; } }
        public string ScaleTitle { get { return CurrentLanguage.ScaleTitle; } }
        public string RedlineTitle { get { return CurrentLanguage.RedlineTitle; } }
        public string RedlineNoneText { get { return CurrentLanguage.RedlineNoneText; } }
        public string RedlineLowText { get { return CurrentLanguage.RedlineLowText; } }
        public string RedlineHighText { get { return CurrentLanguage.RedlineHighText; } }
        public string ColorTitle { get { return CurrentLanguage.ColorTitle; } }
        public string RTValueText { get { return CurrentLanguage.RTValueText; } }
        public string SizeText { get { return CurrentLanguage.SizeText; } }
        public string CustomUnitText { get { return CurrentLanguage.CustomUnitText; } }
        public string CustomUnitTitle { get { return CurrentLanguage.CustomUnitTitle; } }
        public string ShowMinMaxTitle { get { return CurrentLanguage.ShowMinMaxTitle; } }
        public string SwitchFunctionText { get { return CurrentLanguage.SwitchFunctionText; } }
        public string SwitchFunctionTitle { get { return CurrentLanguage.SwitchFunctionTitle; } }
        public string SwitchReturnText { get { return CurrentLanguage.SwitchReturnText; } }
        public string SwitchTouchControlText { get { return CurrentLanguage.SwitchTouchControlText; } }
        public string LambdaTargetNeedle { get { return CurrentLanguage.LambdaTargetNeedle; } }
        public string ScaleText { get { return CurrentLanguage.ScaleText; } }
        public string RedlineSelectTitle { get { return CurrentLanguage.RedlineSelectTitle; } }
        public string ColorInfillText { get { return CurrentLanguage.ColorInfillText; } }
        public string SelectItemText { get { return CurrentLanguage.SelectItemText; } }
        /// <summary>
        /// The trailing space of the current language's text is preserved, so anything appended
        /// stays separated from the label.
        /// </summary>
        public string WarningSystemText { get { return CurrentLanguage.WarningSystemText; } }
        public string DismissButtonText { get { return CurrentLanguage.DismissButtonText; } }
        public string SaveAndConnectButton { get { return CurrentLanguage.SaveAndConnectButton; } }
        public string SelectLanguageText { get { return CurrentLanguage.SelectLanguageText; } }
        public string SelectLanguageTitle { get { return CurrentLanguage.SelectLanguageTitle; } }
        public string PreferredRotationTitle { get { return CurrentLanguage.PreferredRotationTitle; } }
        public string PreferredRotationText { get { return CurrentLanguage.PreferredRotationText; } }
        public string BeforeRevlimitText { get { return CurrentLanguage.BeforeRevlimitText; } }
        public string BeforeRevlimitTitle { get { return CurrentLanguage.BeforeRevlimitTitle; } }
        public string EnableShiftlight { get { return CurrentLanguage.EnableShiftlight; } }
        public string EnableFlashWarning { get { return CurrentLanguage.EnableFlashWarning; } }
        public string EnableOnSweepConnect { get { return CurrentLanguage.EnableOnSweepConnect; } }
        public string ConnectStartup { get { return CurrentLanguage.ConnectStartup; } }
        /// <summary>
        /// Any leading line break in the current language's text reaches the caller unchanged.
        /// </summary>
        public string TargetECU { get { return CurrentLanguage.TargetECU; } }
        public string ChooseShiftLightTypeTitle { get { return CurrentLanguage.ChooseShiftLightTypeTitle; } }
        public string ChooseShiftLightTypeText { get { return CurrentLanguage.ChooseShiftLightTypeText; } }
        public string ChooseShiftLightDirectionTitle { get { return CurrentLanguage.ChooseShiftLightDirectionTitle; } }
        public string ChooseShiftLightDirectionText { get { return CurrentLanguage.ChooseShiftLightDirectionText; } }
        /// <summary>
        /// Pairs with SecondRTValueTitle further up. Both go through the same field, so they always
        /// come from the same language.
        /// </summary>
        public string FristRTValueTitle { get { return CurrentLanguage.FristRTValueTitle; } }
        /// <summary>
        /// Computed in the current language on each read, so the version number it contains is as
        /// current as that language makes it.
        /// </summary>
        public string NewAppVersionTitle { get { return CurrentLanguage.NewAppVersionTitle; } }
        public string SelectItemTextLog { get { return CurrentLanguage.SelectItemTextLog; } }
        public string ResetGraphText { get { return CurrentLanguage.ResetGraphText; } }
        public string RemoveLoggingChannelsText { get { return CurrentLanguage.RemoveLoggingChannelsText; } }
        public string ExportResetLogTextEnabled { get { return CurrentLanguage.ExportResetLogTextEnabled; } }
        /// <summary>
        /// Embedded line breaks in the language's text, such as the "\r\n" in the English wording,
        /// are forwarded unchanged.
        /// </summary>
        public string ExportResetLogTextDisabled { get { return CurrentLanguage.ExportResetLogTextDisabled; } }
        public string AmountOfDatapointsTitle { get { return CurrentLanguage.AmountOfDatapointsTitle; } }
        public string LoggerGUISizeTitle { get { return CurrentLanguage.LoggerGUISizeTitle; } }
        public string LoggerSettingTitle { get { return CurrentLanguage.LoggerSettingTitle; } }
        public string AddValueTextText { get { return CurrentLanguage.AddValueTextText; } }
        public string AddGaugeText { get { return CurrentLanguage.AddGaugeText; } }
        public string AddLinearGauge { get { return CurrentLanguage.AddLinearGauge; } }
        public string AddSwitchTitle { get { return CurrentLanguage.AddSwitchTitle; } }
        public string AddClockTitle { get { return CurrentLanguage.AddClockTitle; } }
        public string AddWarningLightTitle { get { return CurrentLanguage.AddWarningLightTitle; } }
        public string AddShiftLightTitle { get { return CurrentLanguage.AddShiftLightTitle; } }
        public string DatapointsSize { get { return CurrentLanguage.DatapointsSize; } }
        public string AddIconTitle { get { return CurrentLanguage.AddIconTitle; } }
        public string AddValueMapper { get { return CurrentLanguage.AddValueMapper; } }
        public string ChooseSymbolText { get { return CurrentLanguage.ChooseSymbolText; } }
        public string ChoosePassiveColorText { get { return CurrentLanguage.ChoosePassiveColorText; } }
        public string ApperanceTitle { get { return CurrentLanguage.ApperanceTitle; } }
        public string ChooseThresholdText { get { return CurrentLanguage.ChooseThresholdText; } }
        public string ChooseConditionText { get { return CurrentLanguage.ChooseConditionText; } }
        public string HidebackgroundText { get { return CurrentLanguage.HidebackgroundText; } }
        public string HideBorderText { get { return CurrentLanguage.HideBorderText; } }
        public string SettingTitle { get { return CurrentLanguage.SettingTitle; } }
        public string ChooseActiveColorText { get { return CurrentLanguage.ChooseActiveColorText; } }
        public string ChooseConditionTitle { get { return CurrentLanguage.ChooseConditionTitle; } }
        public string ChooseSymbolTitle { get { return CurrentLanguage.ChooseSymbolTitle; } }
        public string ChooseLowstateText { get { return CurrentLanguage.ChooseLowstateText; } }
        public string ChooseWarningText { get { return CurrentLanguage.ChooseWarningText; } }
        public string TurnOffAfterText { get { return CurrentLanguage.TurnOffAfterText; } }
        public string TurnOnAfterText { get { return CurrentLanguage.TurnOnAfterText; } }
        public string ChooseWarningStateColor { get { return CurrentLanguage.ChooseWarningStateColor; } }
        public string ChooseNormalStateColor { get { return CurrentLanguage.ChooseNormalStateColor; } }
        public string ChooseLowStateColor { get { return CurrentLanguage.ChooseLowStateColor; } }
        public string AddItemIndicatorsTitle { get { return CurrentLanguage.AddItemIndicatorsTitle; } }
        public string AddItemGaugesTitle { get { return CurrentLanguage.AddItemGaugesTitle; } }
        public string AddItemInteractiveTitle { get { return CurrentLanguage.AddItemInteractiveTitle; } }
        public string UseSymbolText { get { return CurrentLanguage.UseSymbolText; } }
        public string SymbolSettingText { get { return CurrentLanguage.SymbolSettingText; } }
        public string RedlineValueTitle { get { return CurrentLanguage.RedlineValueTitle; } }
        public string ChooseLowAreaColor { get { return CurrentLanguage.ChooseLowAreaColor; } }
        public string ChooseOperatingAreaColor { get { return CurrentLanguage.ChooseOperatingAreaColor; } }
        public string ChooseHighAreaColor { get { return CurrentLanguage.ChooseHighAreaColor; } }
        public string ColorSettings { get { return CurrentLanguage.ColorSettings; } }
        /// <summary>
        /// Returned with its surrounding spaces intact, so it can be concatenated directly between
        /// the two operating-area values.
        /// </summary>
        public string OperatingareaToText { get { return CurrentLanguage.OperatingareaToText; } }
        public string OperatingareaTitle { get { return CurrentLanguage.OperatingareaTitle; } }
        /// <summary>
        /// Final forwarder. A new ILanguage member needs its own pass-through here, or this class
        /// no longer satisfies the interface.
        /// </summary>
        public string TransitionText { get { return CurrentLanguage.TransitionText; } }
    }
}
