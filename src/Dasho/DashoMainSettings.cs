/*
 * The app-wide settings of the new GUI, edited in the main settings pop-up like an item's props:
 * the theme, auto-save after each settings change and the font size of the settings pop-ups. They
 * are static, so the UI wrappers can read them, and kept in the MDashSettings preferences.
 * UpdateTheme puts the selected theme on the screens: the stored XML of a built-in or imported
 * theme, which then becomes the saved layout, or, for "Custom Theme", the saved layout itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Dasho.DashoPropEditors;

namespace Dasho
{
    class DashoMainSettings : IHasProps
    {
        const string PREFS_NAME = "MDashSettings";

        public static DashoMainSettings Settings { get; private set; }

        /// <summary>
        /// Index into DashoScreens.Themes; 0 is "Custom Theme", the saved layout.
        /// </summary>
        public static int SelectedThemeIndex { get; set; }
        public static bool AllowAutoSave { get; set; }
        public static int SettingsLabelFontSize { get; set; } = 14; //dp

        /// <summary>
        /// Theme whose layout is on the screens, so saving the settings reloads only after a
        /// change of theme.
        /// </summary>
        static int shownThemeIndex = -1;

        public List<DashoProp> Props { get; set; } = new List<DashoProp>();
        public List<DashoPropsGroup> PropsGroups { get; set; } = new List<DashoPropsGroup>();

        Context context;
        DashoProp themeProp;

        public DashoMainSettings(Context context)
        {
            this.context = context;
            Settings = this;

            themeProp = new DashoProp(typeof(SingleChoiceEditor), context, this, nameof(SelectedThemeIndex), "Theme");
            Props.Add(themeProp);
            Props.Add(new DashoProp(typeof(BoolEditor), context, this, nameof(AllowAutoSave), "Save the layout after each settings change"));
            Props.Add(new DashoProp(typeof(NumberEditor), context, this, nameof(SettingsLabelFontSize), "Settings font size (dp)"));
            RefreshData();
        }

        public void LoadSettings()
        {
            var prefs = context.GetSharedPreferences(PREFS_NAME, FileCreationMode.Private);
            SelectedThemeIndex = prefs.GetInt("SelectedThemeIndex", 0);
            AllowAutoSave = prefs.GetBoolean("AllowAutoSave", false);
            SettingsLabelFontSize = prefs.GetInt("SettingsLabelFontSize", 14);
            shownThemeIndex = SelectedThemeIndex;
        }

        /// <summary>
        /// Lists the themes as they are now, after an import for example.
        /// </summary>
        public void RefreshData()
        {
            themeProp.Choices = DashoScreens.Themes.Select(t => t.Name).Cast<object>().ToList();
        }

        public void AfterSettingsSave()
        {
            var editor = context.GetSharedPreferences(PREFS_NAME, FileCreationMode.Private).Edit();
            editor.PutInt("SelectedThemeIndex", SelectedThemeIndex);
            editor.PutBoolean("AllowAutoSave", AllowAutoSave);
            editor.PutInt("SettingsLabelFontSize", SettingsLabelFontSize);
            editor.Apply();
        }

        public static async Task UpdateTheme()
        {
            if (DashoScreens.Main == null || SelectedThemeIndex == shownThemeIndex
                || SelectedThemeIndex < 0 || SelectedThemeIndex >= DashoScreens.Themes.Count)
                return;
            shownThemeIndex = SelectedThemeIndex;
            Settings?.AfterSettingsSave();

            var screensPrefs = DashoActivity.act.GetSharedPreferences("MDashScreens", FileCreationMode.Private);
            string xml;
            if (SelectedThemeIndex == 0)
            {
                xml = screensPrefs.GetString("Screens", "");
            }
            else
            {
                xml = DashoActivity.act.GetSharedPreferences("MDashThemes", FileCreationMode.Private)
                    .GetString(DashoScreens.Themes[SelectedThemeIndex].GUID, "");
                var editor = screensPrefs.Edit();
                editor.PutString("Screens", xml);
                editor.Apply();
            }
            await DashoScreens.Main.RemoaveAllAndLoadXml(xml);
        }
    }
}
