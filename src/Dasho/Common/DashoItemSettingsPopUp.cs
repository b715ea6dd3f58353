/*
 * Shows a pop-up that builds one editor control for each property of an IHasProps item, fills the
 * editors with the current values when it opens, and on Save writes the editor values back, runs
 * the item's AfterSettingsSave hook and may trigger an auto-save. Controls come from the static
 * EditorsBool pools through GetEditor and go back through ReleaseEditor when the pop-up closes, so
 * createView and removeView must stay paired. A static flag lets only one instance be open at a
 * time. The advanced-settings choice is held in a static field shared by every instance. When
 * opened as the main settings, extra buttons import a theme XML file into the stored themes or
 * export the current dashboard as a theme file.
 */
using System;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Dasho.DashoPropEditors;
using Dasho.FilePicker;
using Dasho.FilePicker.Abstractions;
using Dasho.UIControlsWrappers;
using System.Xml;
using Android.App;

namespace Dasho.Common
{
    internal class DashoItemSettingsPopUp : PopUp
    {
        /// <summary>
        /// Shared by all pop-ups: every control taken here with GetEditor in createView is handed
        /// back with ReleaseEditor in removeView.
        /// </summary>
        protected static EditorsBool<DashoCheckBox> checkBoxBool = new EditorsBool<DashoCheckBox>();
        protected static EditorsBool<DashoLinearLayout> linearLayoutBool = new EditorsBool<DashoLinearLayout>();
        protected static EditorsBool<DashoButton> buttonBool = new EditorsBool<DashoButton>();

        FilePickerImplementation filePicker = new FilePickerImplementation();

        int margin;

        IHasProps itemThatHasProps;
        /// <summary>
        /// Static, so the advanced-settings choice carries over to the next pop-up; the
        /// ShowAdvancedSettings property below wraps it and reapplies visibility on every set.
        /// </summary>
        public static bool showAdvancedSettings = false;

        /// <summary>
        /// Set in the constructor and cleared only by the OnClose handler.
        /// </summary>
        static bool isOpen = false;

        /// <summary>
        /// Converted once in createView, which runs inside the constructor, so a value set
        /// afterwards, even in an object initializer, does not change the built controls.
        /// </summary>
        public int SpaceBetweenItems { get; set; } = 10; //dp

        public bool ShowAdvancedSettings
        {
            get => showAdvancedSettings;
            set
            {
                showAdvancedSettings = value;
                applyAdvancedSettingsValueToProps();
            }
        }

        DashoLinearLayout container; //общий контейнер для всех примптов
        DashoLinearLayout buttonsLine;
        DashoButton saveButton;
        DashoButton exportButton;
        DashoButton importButton;

        DashoButton cancelButton;
        DashoCheckBox showAdvancedSettingsCB;

        /// <summary>
        /// True only for the app-wide settings pop-up; it keeps the import and export buttons
        /// visible and makes the save button refresh the theme.
        /// </summary>
        bool mainSettings = false;

        public DashoItemSettingsPopUp(Context context, IHasProps dashoType, bool closeIfRotate = false, bool mainSettings = false) : base(context, closeIfRotate)
        {
            // A second instance built while one is open returns here with no view, no close
            // handler and no Open call.
            if (isOpen)
                return;

            OnClose += DashoItemSettingsPopUp_OnClose;

            isOpen = true;

            itemThatHasProps = dashoType;
            this.mainSettings = mainSettings;

            // createView must run before Open, because Open writes to the advanced-settings check
            // box that createView creates.
            createView();

            this.Open();
        }

        private void DashoItemSettingsPopUp_OnClose()
        {
            // Controls go back to the pools first; isOpen is cleared after, so a new pop-up can
            // then be built.
            removeView();
            isOpen = false;
        }

        private void createView()
        {
            string title = base.Context.Resources.GetString(Resource.String.settings_title);

            container = linearLayoutBool.GetEditor(base.Context, "PopUpContainer");
            container.Orientation = Android.Widget.Orientation.Vertical;

            margin = convertDpToPixel(SpaceBetweenItems);

            container.AddView(createShowAdvancedCheckBox());

            // Only properties without a parent get an editor directly in the container here; the
            // property groups then add their own controls below them.
            foreach (var prop in itemThatHasProps.Props.Where(p => !p.HasParent))
            {
                prop.CreateEditorControl(container, margin, showAdvancedSettings);
            }

            foreach (var pg in itemThatHasProps.PropsGroups)
            {
                pg.CreateControl(container, margin, showAdvancedSettings);
            }

            base.SetView(container.LinearLayout, title);

            // Import, export and the save/cancel line are appended after all editors, so they sit
            // at the bottom of the container.
            importButton = createImportButton(container);

            exportButton = createExportButton(container);

            buttonsLine = createButtonsLine(container);

            saveButton = createSaveButton(buttonsLine);
            cancelButton = createCancelButton(buttonsLine);

            // For an ordinary item the import and export buttons are still created and later
            // released, only hidden, so removeView handles every pop-up the same way.
            if (!mainSettings)
            {
                importButton.Visibility = ViewStates.Gone;
                exportButton.Visibility = ViewStates.Gone;
            }
        }

        private void removeView()
        {
            foreach (var prop in itemThatHasProps.Props.Where(p => !p.HasParent))
            {
                prop.RemoveEditorControl(container);
            }

            foreach (var pg in itemThatHasProps.PropsGroups)
            {
                pg.RemoveControl();
            }

            // Each handler is detached before its control goes back to the pool, so a control
            // handed out again later does not still call into this closed pop-up.
            showAdvancedSettingsCB.CheckedChange -= ShowAdvancedSettingsCB_CheckedChange;
            checkBoxBool.ReleaseEditor(showAdvancedSettingsCB);
            showAdvancedSettingsCB = null;

            buttonsLine.RemoveAllViews();
            linearLayoutBool.ReleaseEditor(buttonsLine);
            buttonsLine = null;

            cancelButton.RemoveClick(CancelButton_Click);
            buttonBool.ReleaseEditor(cancelButton);
            cancelButton = null;

            saveButton.RemoveClick(SaveButton_Click);
            buttonBool.ReleaseEditor(saveButton);
            saveButton = null;

            exportButton.RemoveClick(ExportButton_Click);
            buttonBool.ReleaseEditor(exportButton);
            exportButton = null;

            importButton.RemoveClick(ImportButton_Click);
            buttonBool.ReleaseEditor(importButton);
            importButton = null;

            container.RemoveAllViews();
            linearLayoutBool.ReleaseEditor(container);
            container = null;

            // Dispose runs last, after every pooled control has been returned.
            this.Dispose();
        }


        public bool Save()
        {
            string errorMessage = "";
            bool validationSuccessful = true;
            foreach (var prop in itemThatHasProps.Props)
            {
                // Validate may append text to errorMessage through the ref parameter.
                validationSuccessful &= prop.Editor.Validate(ref errorMessage);
            }

            if (validationSuccessful)
            {
                // Values move from the editors into the properties only after every editor has
                // been validated; then the item's AfterSettingsSave hook runs, and Dasho_Save is
                // called when DashoMainSettings.AllowAutoSave is set.
                foreach (var prop in itemThatHasProps.Props)
                {
                    prop.SetValueFromEditor();
                }

                itemThatHasProps.AfterSettingsSave();

                if (DashoMainSettings.AllowAutoSave)
                    DashoScreens.Main.Dasho_Save(null);
            }
            else
            {
                var popUp = new PopUp(base.Context, false);

                var container = new LinearLayout(base.Context);

                container.AddView(new TextView(base.Context)
                {
                    Text = errorMessage
                });

                popUp.SetView(container, this.Resources.GetText(Resource.String.incorrect_values));

                popUp.Open();
            }

            return validationSuccessful;
        }

        public override void Open()
        {
            // Editors are filled from the current property values before advanced visibility is
            // applied and before base.Open shows the pop-up.
            showAdvancedSettingsCB.Checked = this.ShowAdvancedSettings;

            foreach (var prop in itemThatHasProps.Props)
            {
                prop.SetValueToEditor();
            }

            applyAdvancedSettingsValueToProps();

            base.Open();
        }

        private DashoCheckBox createShowAdvancedCheckBox()
        {
            showAdvancedSettingsCB = checkBoxBool.GetEditor(context, "ShowAdvancedSettings");

            showAdvancedSettingsCB.Checked = ShowAdvancedSettings;
            showAdvancedSettingsCB.Text = context.Resources.GetText(Resource.String.show_advanced_settings);

            showAdvancedSettingsCB.CheckedChange += ShowAdvancedSettingsCB_CheckedChange;

            return showAdvancedSettingsCB;
        }

        private DashoLinearLayout createButtonsLine(DashoLinearLayout container)
        {
            var row = linearLayoutBool.GetEditor(context, "SaveCancelButtonsContainer");

            row.Orientation = Android.Widget.Orientation.Horizontal;
            // A right-to-left horizontal row puts its first child at the right edge, so Save,
            // added first, appears to the right of Cancel.
            row.LayoutDirection = LayoutDirection.Rtl;

            container.AddView(row);

            return row;
        }

        private DashoButton createExportButton(DashoLinearLayout container)
        {
            var button = buttonBool.GetEditor(context, "ExportButton");

            button.Text = context.Resources.GetString(Resource.String.exp);

            button.OnClick(ExportButton_Click);

            container.AddView(button);

            // The layout params are replaced after AddView, so the button spans the full width
            // with margin pixels above it.
            button.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ((LinearLayout.LayoutParams)button.LayoutParameters).SetMargins(0, margin, 0, 0);

            return button;
        }
        private DashoButton createImportButton(DashoLinearLayout container)
        {
            var button = buttonBool.GetEditor(context, "ImportButton");

            button.Text = context.Resources.GetString(Resource.String.imp);

            button.OnClick(ImportButton_Click);

            container.AddView(button);

            button.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ((LinearLayout.LayoutParams)button.LayoutParameters).SetMargins(0, margin, 0, 0);

            return button;
        }
        private DashoButton createSaveButton(DashoLinearLayout container)
        {
            var button = buttonBool.GetEditor(context, "SaveButton");

            button.Text = context.Resources.GetString(Resource.String.save);

            button.OnClick(SaveButton_Click);

            container.AddView(button);

            // Unlike import and export, Save only takes the width of its text, so it shares the
            // row with Cancel.
            button.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            ((LinearLayout.LayoutParams)button.LayoutParameters).SetMargins(0, margin, 0, 0);

            return button;
        }

        private DashoButton createCancelButton(DashoLinearLayout container)
        {
            var button = buttonBool.GetEditor(context, "CancelButton");

            button.Text = context.Resources.GetString(Resource.String.cancel);

            button.OnClick(CancelButton_Click);

            container.AddView(button);

            button.LayoutParameters = button.LayoutParameters;
            ((LinearLayout.LayoutParams)button.LayoutParameters).SetMargins(0, margin, 0, 0);

            return button;
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private async void SaveButton_Click(object sender, EventArgs e)
        {
            if (Save())
            {
                
                // The theme update is awaited before the pop-up closes, only for the main
                // settings; Close is reached only when Save returns true.
                if (mainSettings)
                {
                    await DashoMainSettings.UpdateTheme();
                }
               
                Close();
            } 
        }

        private async void ImportButton_Click(object sender, EventArgs e)
        {
            FilePickerActivity.FilePickerTitle = "Open";
            // A null result skips the whole import.
            FileData fileData = await filePicker.PickFile();

            if (fileData != null)
            {
                // The file is decoded as UTF-8, and an empty file is ignored.
                var file = System.Text.Encoding.UTF8.GetString(fileData.DataArray);

                if (file != "")
                {
                    var xd = new XmlDocument();
                    // A null XmlResolver stops the parser from fetching external resources, such
                    // as DTDs or entities, that the imported file refers to. A file that is not
                    // well-formed XML is not imported.
                    xd.XmlResolver = null;
                    try
                    {
                        xd.LoadXml(file);
                    }
                    catch (XmlException)
                    {
                        return;
                    }

                    // Only the first MDashTheme element supplies the theme header, yet the
                    // complete file text is stored under the theme's GUID.
                    var headers = xd.GetElementsByTagName("MDashTheme");
                    if (headers.Count > 0)
                    {
                        var el = headers[0] as XmlElement;

                        // Without both Name and Guid attributes the theme is added under the name
                        // NoName instead of the file's values.
                        if(el.HasAttribute("Name") && el.HasAttribute("Guid"))
                        {
                            DashoTheme theme = new DashoTheme(el.Attributes["Name"].Value, el.Attributes["Guid"].Value); ;
                            DashoScreens.Themes.Add(theme);
                            DashoScreens.AddThemeToStorage(theme.GUID, file);
                            DashoScreens.Main.SaveThemesToStorage();
                        } else
                        {
                            DashoTheme theme = new DashoTheme("NoName", ""); 
                            DashoScreens.Themes.Add(theme);
                            DashoScreens.AddThemeToStorage(theme.GUID, file);
                            DashoScreens.Main.SaveThemesToStorage();
                        }

                       

                        if (DashoMainSettings.Settings != null)
                        {
                            DashoMainSettings.Settings.RefreshData();
                        }
                        
                    }
                }
            }
          
        }
               
        private async void ExportButton_Click(object sender, EventArgs e)
        {
            // The export name is typed into a dialog built from the input_text_alert layout, and
            // nothing is written until OK is pressed.
            View mview = LayoutInflater.From(this.Context).Inflate(Resource.Layout.input_text_alert, null);

            AlertDialog.Builder alertbuilder = new AlertDialog.Builder(this.Context);

            alertbuilder.SetView(mview);


            EditText userdata = mview.FindViewById<EditText>(Resource.Id.Username);
            alertbuilder.SetCancelable(false)
            .SetPositiveButton(Context.Resources.GetString(Resource.String.ok), async delegate
            {
                FilePickerActivity.FilePickerTitle = "Save as";
                // The typed name plus the .mdecu extension is offered as the file name; a null
                // result skips writing.
                FileData fileData = await filePicker.SaveFile(userdata.Text +".mdecu");

                if(fileData != null)
                {
                    String xmlText = "";
                    // The XML comes from the main screen's GetXml with a theme named after the
                    // typed text, and is written as UTF-8 bytes to the Uri the picker returned.
                    xmlText = DashoScreens.Main.GetXml(true, new DashoTheme(userdata.Text, ""));

                    byte[] bytes = Encoding.UTF8.GetBytes(xmlText);

                    await filePicker.WriteFile(fileData.Uri, bytes);
                    return;
                }

            })
            .SetNegativeButton(Context.Resources.GetString(Resource.String.cancel), delegate
            {
                alertbuilder.Dispose();
                return;
            });

            alertbuilder.Create().Show();

          
        }

        private void ShowAdvancedSettingsCB_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Setting the property, not the field, reapplies visibility to every advanced property
            // at once.
            ShowAdvancedSettings = e.IsChecked;
        }

        private void applyAdvancedSettingsValueToProps()
        {
            // Showing makes every advanced property visible except those marked NeverShow, which
            // keep their current visibility; hiding turns off every advanced property, NeverShow
            // ones included. Properties that are not advanced are never touched, and each changed
            // editor is told the new setting.
            if (ShowAdvancedSettings)
                foreach (var prop in itemThatHasProps.Props)
                {
                    if (prop.Advanced)
                    {
                        if (prop.NeverShow)
                            continue;

                        prop.Visible = true;
                        prop.Editor.SetShowAdvancedSettings(showAdvancedSettings);
                    }

                }
            else
                foreach (var prop in itemThatHasProps.Props)
                {
                    if (prop.Advanced)
                    {
                        prop.Visible = false;
                        prop.Editor.SetShowAdvancedSettings(showAdvancedSettings);
                    }
                }
        }
    }
}
