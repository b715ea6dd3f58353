/*
 * Base for property editors that place a label and an input control into a linear layout and move
 * values between that control and a property. Controls, labels and checkboxes are taken from
 * shared static holders through GetEditor and handed back through ReleaseEditor in RemoveControl.
 * An editor therefore must not touch them after removal. Subclasses supply control creation and
 * removal, validation and value access, and the string helpers convert values with TypeDescriptor
 * converters.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Graphics.Drawables;

using System.ComponentModel;
using JavaObject = Java.Lang.Object;
using Dasho.Common;
using Dasho.Common.GroupList;
using Android.Widget;
using Android.App;
using Android.Content.PM;
using static Android.Widget.AdapterView;
using Android.Graphics;
using Android.Text;
using static Android.Views.ViewGroup;
using Android.Util;
using Android.Media;
using static Android.Views.View;
using Android.Runtime;
using Dasho.UIControlsWrappers;
using static Android.Widget.CompoundButton;

namespace Dasho.DashoPropEditors
{
    class Handled
    {
        public Handled()
        {
        }
    }

    internal abstract class DashoPropEditorBase
    {
        protected Context context;
        protected DashoUIControl control;
        protected DashoTextView label;
        protected DashoCheckBox setCustomValueCheckBox;
        /// <summary>
        /// These holders are static, so every editor instance shares them.
        /// </summary>
        protected static EditorsBool<DashoTextEdit> editTextBool = new EditorsBool<DashoTextEdit>();
        protected static EditorsBool<DashoTextView> textViewBool = new EditorsBool<DashoTextView>();
        protected static EditorsBool<DashoCheckBox> checkBoxBool = new EditorsBool<DashoCheckBox>();
        protected static EditorsBool<ColorPickerButton> colorPickerBool = new EditorsBool<ColorPickerButton>();
        protected static EditorsBool<DashoButton> buttonBool = new EditorsBool<DashoButton>();
        protected static EditorsBool<DashoLinearLayout> linearLayoutBool = new EditorsBool<DashoLinearLayout>();
        protected static EditorsBool<DashoSpinner> spinnerBool = new EditorsBool<DashoSpinner>();
        protected static EditorsBool<GroupListControl> groupListControlBool = new EditorsBool<GroupListControl>();
        /// <summary>
        /// Top margin that addLabel and addControlToView read. Subclasses assign it in
        /// createControl before calling them.
        /// </summary>
        protected Int32 margin;
        /// <summary>
        /// Value type the editor works with natively. Subclasses override the default.
        /// </summary>
        virtual public Type DEFAULT_NATIVE_TYPE { get; set; }

        public Action<object> OnValueChange { get; set; }
        public EditorOptions Options { get; set; }
        public DashoPropEditorBase(Context context, EditorOptions options)
        {
            this.context = context;
            this.Options = options;
        }

        /// <summary>
        /// Does nothing until a control exists. The label follows the control's visibility when it
        /// is present.
        /// </summary>
        public void Show()
        {
            if (this.control == null)
            {
                return;
            }

            control.Visibility = ViewStates.Visible;
            if (label != null)
            {
                label.Visibility = ViewStates.Visible;
            }
        }

        public void UpdateEditorVisibilty(ViewStates value)
        {
            if (this.control == null)
            {
                return;
            }

            control.Visibility = value;
            if (label != null)
            {
                label.Visibility = value;
            }
        }

        public void Hide()
        {
            if (this.control == null)
            {
                return;
            }

            control.Visibility = ViewStates.Gone;
            if(label != null)
            {
                label.Visibility = ViewStates.Gone;
            }
        }

        virtual public void SetShowAdvancedSettings(bool val)
        {

        }
        public void CreateControl(DashoLinearLayout view, Int32 margin)
        {
            this.createControl(view, margin);
        }

        protected abstract void createControl(DashoLinearLayout view, Int32 margin);

        protected abstract void removeControl(DashoLinearLayout view);

        /// <summary>
        /// Lets the subclass release its own control first. It then detaches both views from the
        /// layout and returns the label and checkbox. Clearing control and label last means the
        /// next createControl builds them again.
        /// </summary>
        public void RemoveControl(DashoLinearLayout view)
        {
            this.removeControl(view);
            if (control != null)
                view.RemoveView(control);
            if (label != null)
                view.RemoveView(label);

            textViewBool.ReleaseEditor(label);
            if (this.setCustomValueCheckBox != null)
            {
                // The handler is removed before the checkbox is returned, so a reused checkbox
                // does not write into this editor's options.
                this.setCustomValueCheckBox.CheckedChange -= SetCustomValueCheckBox_CheckedChange;
            }
            checkBoxBool.ReleaseEditor(setCustomValueCheckBox);
            setCustomValueCheckBox = null;

            control = null;
            label = null;
        }

        protected DashoTextView addLabel(DashoLinearLayout view)
        {
            // The label is fetched and given its text only once, and re-added on later
            // createControl calls.
            if (label == null)
            {
                label = textViewBool.GetEditor(context, "EditorLabel");
                label.Text = this.Options.Label;
            }
            view.AddView(this.label);
            ((MarginLayoutParams)label.LayoutParameters).SetMargins(0, margin, 0, 0);
            // Reassigning LayoutParameters makes the view pick up the margin that was changed in
            // place just before.
            label.LayoutParameters = label.LayoutParameters;
            return label;
        }

        protected DashoCheckBox getCustomValueCheckBox()
        {
            if (this.setCustomValueCheckBox == null)
            {
                this.setCustomValueCheckBox = checkBoxBool.GetEditor(context, "defaultvalue");
                // Starts from the stored option. The handler then writes every toggle back into
                // Options.CustomValueEnabled.
                this.setCustomValueCheckBox.Checked = this.Options.CustomValueEnabled;
                this.setCustomValueCheckBox.CheckedChange += SetCustomValueCheckBox_CheckedChange;
            }
            return this.setCustomValueCheckBox;
        }

        virtual protected void SetCustomValueCheckBox_CheckedChange(object sender, CheckedChangeEventArgs e)
        {
            this.Options.CustomValueEnabled = e.IsChecked;
        }


        protected void addControlToView(DashoLinearLayout view)
        {
            view.AddView(this.control);
            ((MarginLayoutParams)control.LayoutParameters).SetMargins(0, margin, 0, 0);
            // Reassigning the layout parameters applies the margin changed in place, as in
            // addLabel.
            control.LayoutParameters = control.LayoutParameters;
        }

        public abstract bool Validate(ref string msg);

        /// <summary>
        /// Null becomes an empty string. Other values use the converter for their runtime type, so
        /// an int 5 becomes "5".
        /// </summary>
        virtual public String ConvertToString(object val)
        {
            if (val == null)
                return "";
            return TypeDescriptor.GetConverter(val.GetType()).ConvertToString(val);
        }

        virtual public object ConvertFromString(object currentVal, string val, System.Type type)
        {
            // Strings are returned as they are, without going through a converter.
            if (type == typeof(string))
            {
                return val;
            }
            return TypeDescriptor.GetConverter(type).ConvertFromString(val);
        }

        public abstract void SetEditorValue(Object val);

        public abstract object GetEditorValue(Type type = null);
    }
}
