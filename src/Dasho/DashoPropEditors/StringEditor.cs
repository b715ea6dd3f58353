/*
 * Property editor for string values backed by a pooled text field. Each text change is pushed
 * through OnValueChange, and the value can also be set or read directly. The field is taken in
 * createControl and returned in removeControl, with its handler removed first.
 */
using System;
using Android.Content;
using Android.Text;
using static Dasho.DashoPropEditors.DashoPropEditorBase;
using Android.Views;
using Dasho.UIControlsWrappers;
using Android.Media;
using Dasho.Common;

namespace Dasho.DashoPropEditors
{
    internal class StringEditor : DashoPropEditorBase
    {
        DashoTextEdit editString;

        public override Type DEFAULT_NATIVE_TYPE { get; set; } = typeof(string);

        public StringEditor(Context context, EditorOptions options) : base(context, options)
        {
        }

        protected override void createControl(DashoLinearLayout view, Int32 margin)
        {
            this.margin = margin;
            if (control == null)
            {
                editString = editTextBool.GetEditor(context, "StringEditor");
                editString.TextChanged += EditText_TextChanged;
                this.control = editString;
            }

            addLabel(view);
            addControlToView(view);
        }

        public override bool Validate(ref string message)
        {
            return true;
        }

        public override void SetEditorValue(object val)
        {
            if(editString != null)
            {
                // The cast requires val to be a string or null.
                editString.Text = (string)val;
            }
        }

        public override object GetEditorValue(Type type = null)
        {
            if(editString == null)
            {
                // Returns an empty string when no text field exists yet.
                return "";
            }
            return editString.Text;
        }

        private void EditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Fires on every edit, so listeners receive each intermediate text and not only the
            // final one.
            this.OnValueChange?.Invoke(e.Text);
        }

        protected override void removeControl(DashoLinearLayout view)
        {

            if (editString != null)
            {
                // The handler is removed before the field is returned, so later edits by another
                // user of the field do not reach this editor.
                editString.TextChanged -= EditText_TextChanged;
                editTextBool.ReleaseEditor(editString);
                editString = null;
            }
        }
    }
}
