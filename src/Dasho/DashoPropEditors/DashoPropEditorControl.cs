/*
 * Property editors for the settings pop-ups, built on DashoPropEditorBase. Each editor builds its
 * Android controls in createControl on first use and adds them to the given layout, most of them
 * with a label. SetEditorValue and GetEditorValue move the value in and out, OnValueChange reports
 * each edit, and removeControl unhooks the handlers and hands the controls back. Controls are
 * taken by key through GetEditor and returned through ReleaseEditor, as in the EditorsBool pools
 * below, so another editor later reuses a released control and it must be left reset.
 * ConvertToString and ConvertFromString turn values into stored text and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Dasho.Common;
using Dasho.DashoItemTypes;
using Dasho.UIControlsWrappers;


namespace Dasho.DashoPropEditors
{
    /// <summary>
    /// Per-editor options from the caller: Label is the shown label or the spinner prompt, and the
    /// two custom-value flags decide whether the number and length editors show the custom-value
    /// checkbox and start with the field enabled.
    /// </summary>
    class EditorOptions
    {
        public string Label { get; set; }
        public bool ShowCustomValueCheckBox { get; set; }
        public bool CustomValueEnabled { get; set; }

    }

    /// <summary>
    /// A spinner of choices with a button beside it that reports the selected index through
    /// OnActionButtonClick; what the button then does is up to the subscriber.
    /// </summary>
    class SingleChoiceEditorActionButton:DashoPropEditorWithChoices
    {

        DashoSpinner spinner; 
        DashoButton button;

        public override Type DEFAULT_NATIVE_TYPE { get; set; } = typeof(int);
        /// <summary>
        /// Stays -1 until a value is set or an item is picked; unlike SingleChoiceEditor,
        /// SetEditorValue updates it at once.
        /// </summary>
        int index = -1;
        DashoLinearLayout layout;
        public event Action<int> OnActionButtonClick;
        public SingleChoiceEditorActionButton(Context context, EditorOptions options) : base(context, options)
        {


        }


        protected override void choicesUpdated()
        {
            base.choicesUpdated();
            // Only a built spinner gets a new adapter; otherwise createControl builds one from
            // Choices later. Every choice must be a string, or the Cast throws while the list is
            // made.
            if (spinner != null)
            {
                spinner.Adapter = new ArrayAdapter<String>(context, Android.Resource.Layout.SimpleSpinnerItem, Choices.Cast<String>().ToList());
            }
        }

        protected override void createControl(DashoLinearLayout view, int margin)
        {
            this.margin = margin;
            // Controls are built only while control is null; later calls only add the label and
            // the existing control to view.
            if (control == null)
            {
                // Shares the NumberEditorContainer key with NumberEditor; both set the orientation
                // when they take a layout and set it back to vertical before release.
                layout = linearLayoutBool.GetEditor(context, "NumberEditorContainer");
                layout.Orientation = Orientation.Horizontal;
                control = layout;

                spinner = spinnerBool.GetEditor(context, "SingleChoiceEditor");
                spinner.Adapter = new ArrayAdapter<String>(context, Android.Resource.Layout.SimpleSpinnerItem, Choices.Cast<String>().ToList());
                spinner.Prompt = Options.Label;
                spinner.ItemSelected += Spinner_ItemSelected;
                layout.AddView(spinner);
                // Weight 1 gives the spinner the width that the button leaves.
                spinner.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent, 1f);
                button = buttonBool.GetEditor(context, "SCEActionButton");
                button.Text = context.Resources.GetString(Resource.String.choicesCaseEditorConf);
                button.OnClick(Button_Click);
                layout.AddView(button);

            }

            addLabel(view);
            addControlToView(view);

            
        }

        private void Button_Click(object sender, EventArgs e)
        {
            OnActionButtonClick?.Invoke(index);
        }



        public override bool Validate(ref string message)
        {
            return true;
        }

        public override void SetEditorValue(object val)
        {
            if (val != null)
            {
                // val must be a boxed int; null leaves both index and the selection unchanged.
                index = (int)val;
                spinner?.SetSelection(index);
            }
        }

        public override object GetEditorValue(Type type=null)
        {
            // Read from the spinner, not from index: the selected text is looked up in Choices.
            // The result is -1 when the spinner is not built, nothing is selected or the text is
            // missing. With duplicate labels the first one wins, e.g. {"A","B","A"} with the third
            // selected gives 0.
            if (spinner == null || spinner.SelectedItem == null)
            {

                return -1;
            }
            return Choices.IndexOf(spinner.SelectedItem.ToString());
        }





        void Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Spinners raise this for SetSelection changes too, so setting a value can also fire
            // OnValueChange.
            index = e.Position;
            OnValueChange?.Invoke(index);


        }

        protected override void removeControl(DashoLinearLayout view)
        {

            // Handlers are unhooked before each release so that a reused spinner or button no
            // longer calls into this editor; the adapter is disposed first.
            if (spinner != null)
            {

                spinner.Adapter.Dispose();
                spinner.ItemSelected -= Spinner_ItemSelected;
                spinnerBool.ReleaseEditor(spinner);
                spinner = null;
            }

            if (button != null)
            {
                button.RemoveClick(Button_Click);
                buttonBool.ReleaseEditor(button);
                button = null;
            }

            if (layout != null)
            {
                layout.RemoveAllViews();
                // The layout goes back to the pool emptied and vertical.
                layout.Orientation = Orientation.Vertical;
                linearLayoutBool.ReleaseEditor(layout);
                layout = null;
            }


        }
    }


    /// <summary>
    /// Edits a VPConditionDetails in one row: the realtime value picked from a group list
    /// (VPIndex), a relation picked from a spinner (Relation) and a whole-number Value.
    /// </summary>
    class VPConditionEditor : DashoPropEditorBase
    {
        DashoTextEdit editString;
        Common.GroupList.GroupListControl vparamControl;

        DashoSpinner spinner;


        /// <summary>
        /// Static caches shared by all instances, filled once by the first constructor and never
        /// rebuilt.
        /// </summary>
        static List<Object> vpChoices;
        static List<string> relationChoices;

        public override Type DEFAULT_NATIVE_TYPE { get; set; } = typeof(VPConditionDetails);
        /// <summary>
        /// SetEditorValue passes the incoming value to this object's Clone, and GetEditorValue
        /// returns this same object every time, so each edit changes the instance a caller already
        /// holds.
        /// </summary>
        VPConditionDetails vPConditionDetails = new VPConditionDetails();



        DashoLinearLayout layout;
        public VPConditionEditor(Context context, EditorOptions options) : base(context, options)
        {
            loadChoices();
        }

        void loadChoices()
        {

            if (vpChoices == null)
            {
                // Groups of every class; createControl casts each item to ItemsGroup.
                vpChoices = TalreRo.Activity1.act.rtDataHandler.GetRTGroupWithChildsList(TalreRo.RealtimeDataHandler.RTGroupItem.GroupClassEnum.Any).Cast<object>().ToList();
            }

            if (relationChoices == null)
            {
                // The list order sets the meaning of Relation: the spinner position, 0 to 5, is
                // stored as it is.
                relationChoices = new List<string>() { context.Resources.GetString(Resource.String.vp_equal),
                context.Resources.GetString(Resource.String.vp_not_equal),
                context.Resources.GetString(Resource.String.vp_more),
                context.Resources.GetString(Resource.String.vp_less), 
                context.Resources.GetString(Resource.String.vp_more_equal),
                context.Resources.GetString(Resource.String.vp_less_equal) };
            }
        }


        protected override void createControl(DashoLinearLayout view, int margin)
        {
            this.margin = margin;
            if (control == null)
            {
                layout = linearLayoutBool.GetEditor(context, "VPConditionContainer");
                layout.Orientation = Orientation.Horizontal;
                control = layout;
                vparamControl = groupListControlBool.GetEditor(context, "VPConditionVParam");
                // A new list of items on each build; removeControl clears it before release.
                vparamControl.Items = vpChoices.Cast<Common.GroupList.ItemsGroup>().ToList();
                vparamControl.Text = context.Resources.GetString(Resource.String.vp_selecVparam);
                vparamControl.ItemSelected += GroupListControl_ItemSelected;
                layout.AddView(vparamControl);
                vparamControl.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                spinner = spinnerBool.GetEditor(context, "VPConditionRelation");
                spinner.Adapter = new ArrayAdapter<String>(context, Android.Resource.Layout.SimpleSpinnerItem, relationChoices.Cast<String>().ToList());

                spinner.Prompt = Options.Label;
                spinner.ItemSelected += Spinner_ItemSelected;
                layout.AddView(spinner);
                spinner.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                editString = editTextBool.GetEditor(context, "VPConditionValue");
                editString.InputType = InputTypes.NumberFlagSigned | InputTypes.NumberFlagDecimal;
                editString.TextChanged += EditText_TextChanged;
                editString.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                layout.AddView(editString);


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
            vPConditionDetails.Clone((VPConditionDetails)val);
            
            

            if (editString != null)
            {
                // Assigning the text raises TextChanged, which parses it back into Value and fires
                // OnValueChange.
                editString.Text = vPConditionDetails.Value.ToString();

            }

            // These are null-conditional calls: with no controls built, the value is only kept in
            // vPConditionDetails.
            vparamControl?.SelectItem(vPConditionDetails.VPIndex);
            spinner?.SetSelection(vPConditionDetails.Relation);

        }

        public override object GetEditorValue(Type type=null)
        {

            return vPConditionDetails;

        }

        object convertStringToType(Type type, string val)
        {
            // Empty text or no target type returns the string unchanged; otherwise the type's
            // TypeDescriptor converter parses it and throws on text it cannot convert.
            if (val == "")
            {
                return val;
            }

            if (type == null)
            {
                return val;
            }


            return System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromString(val);



        }


        void EditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {

            // The field also takes a lone minus sign or a decimal point on the way to a number; the
            // value changes only when the text is a whole number.
            int value;
            // Empty text counts as 0, e.g. "" stores 0 and "42" stores 42; a failed parse keeps
            // the old Value yet still reports the object.
            if (int.TryParse(editString != null && editString.Text != "" ? editString.Text : "0", out value))
            {
                vPConditionDetails.Value = value;
            }

            OnValueChange?.Invoke(vPConditionDetails);


        }

        void GroupListControl_ItemSelected(Common.GroupList.GroupListControl sender, int index)
        {
            // Each handler writes one field and reports the whole details object.
            vPConditionDetails.VPIndex = index;
            OnValueChange?.Invoke(vPConditionDetails);
        }

        void Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            vPConditionDetails.Relation = e.Position;
            OnValueChange?.Invoke(vPConditionDetails);


        }

        protected override void removeControl(DashoLinearLayout view)
        {

            if (editString != null)
            {
                editString.TextChanged -= EditText_TextChanged;
                editTextBool.ReleaseEditor(editString);
                editString = null;
            }

            if(vparamControl!=null)
            {
                // The items list is cleared before the control goes back, so a reused control
                // starts empty.
                vparamControl.Items.Clear();
                vparamControl.ItemSelected -= GroupListControl_ItemSelected;
                groupListControlBool.ReleaseEditor(vparamControl);
                vparamControl = null;
            }

            if (spinner != null)
            {

                spinner.Adapter.Dispose();
                spinner.ItemSelected -= Spinner_ItemSelected;
                spinnerBool.ReleaseEditor(spinner);
                spinner = null;
            }

            if (layout != null)
            {
                layout.RemoveAllViews();
                layout.Orientation = Orientation.Vertical;
                linearLayoutBool.ReleaseEditor(layout);
                layout = null;
            }


        }


        public override string ConvertToString(object val)
        {
            // Relies on VPConditionDetails.ToString for the stored form.
            return val.ToString();
        }

        public override object ConvertFromString(object currentVal, string val, Type type)
        {
            // With a current value, the text is applied into it in place and a Handled marker is
            // returned instead of a value; without one, a new object is built from the text.
            if (currentVal != null)
            {
                ((VPConditionDetails)currentVal).SetValue(val);
                return new Handled();
            }

            VPConditionDetails condition = new VPConditionDetails();
            condition.SetValue(val);
            return condition;
        }
    }

    /// <summary>
    /// Shared Editor for some Dasho UIControls.
    /// </summary>
    class EditorsBool<T> where T : DashoUIControl
    {

        /// <summary>
        /// A static field of a generic class, so there is one table per T, shared by every
        /// EditorsBool&lt;T&gt;; each key keeps every control ever created for it.
        /// </summary>
        static Dictionary<string, List<T>> editorsTable = new Dictionary<string, List<T>>();

        public T GetEditor(Context context, string key = "")
        {

            if (!editorsTable.ContainsKey(key))
            {
                editorsTable.Add(key, new List<T>());
            }

            List<T> editors = editorsTable[key];

            // Hands out the first free control under key after Clear, e.g. two open NumberEditors
            // hold two controls, and once both are released the next request gets the first one
            // again.
            foreach (var e in editors)
            {
                if (!e.InUse)
                {
                    e.InUse = true;
                    e.Clear();
                    return e;
                }
            }
            
            // A new control is made only when all controls under key are in use, so each list
            // grows to the most ever used at once; T needs a public constructor taking a Context,
            // or CreateInstance throws.
            var newEditor = Activator.CreateInstance(typeof(T), context) as T;
            newEditor.Clear();
            newEditor.InUse = true;
            editors.Add(newEditor);
            return newEditor;
        }

        public void ReleaseEditor(T editor)
        {
            if (editor == null)
            {
                return;
            }
            // The wrapper's Control is the view that sits in the layout, so that is what is
            // removed from the parent.
            if (editor.Parent != null)
            {
                (editor.Parent as ViewGroup).RemoveView(editor.Control);
            }
            // Cleared and marked free, ready for the next GetEditor with the same key.
            editor.Clear();
            editor.InUse = false;
        }



    }

    /// <summary>
    /// The same pooling for plain views, without keys: one static list per T, with the view's Tag
    /// as the in-use flag, true while handed out and false once released, and no clearing either
    /// way.
    /// </summary>
    class EditorsBool2<T> where T:View
    {

        static List<T> editorsBool = new List<T>();

        public T GetEditor(Context context)
        {
            foreach (var e in editorsBool)
            {
                // Every pooled view's Tag must stay a boolean for this cast.
                if (!(Boolean)e.Tag)
                {
                    e.Tag = true;
                    return e;
                }
            }

            var newEditor = Activator.CreateInstance(typeof(T), context) as T;
            newEditor.Tag = true;
            editorsBool.Add(newEditor);
            return newEditor;
        }

        public void ReleaseEditor(T editor)
        {
            if (editor == null)
            {
                return;
            }
            if (editor.Parent != null)
            {
                (editor.Parent as ViewGroup).RemoveView(editor);
            }
            editor.Tag = false;
        }

    }



    /// <summary>
    /// A text field for an image reference plus a button that opens the system picker for images; a
    /// picked image is written into the field as "local:" followed by its URI.
    /// </summary>
    class ImageSelectorEditor : DashoPropEditorBase
    {

        DashoButton button;
        DashoTextEdit editString;

        public override Type DEFAULT_NATIVE_TYPE { get; set; } = typeof(bool);
        /// <summary>
        /// Request code that marks results as this picker's; results with other codes are ignored.
        /// </summary>
        int pickImageId = 1001;
        DashoLinearLayout layout;
        public ImageSelectorEditor(Context context, EditorOptions options) : base(context, options)
        {


        }



        protected override void createControl(DashoLinearLayout view, int margin)
        {
            this.margin = margin;
            if (control == null)
            {
                layout = linearLayoutBool.GetEditor(context, "ImageSelectorContainer");
                layout.Orientation = Orientation.Vertical;
                control = layout;



                editString = editTextBool.GetEditor(context, "ImageSelectorUrl");
                editString.TextChanged += EditText_TextChanged;
                layout.AddView(editString);

                button = buttonBool.GetEditor(context, "ImageSelectorButton");
                button.Text = context.Resources.GetString(Resource.String.img_selectImage);
                button.OnClick(Button_Click);
                layout.AddView(button);

            }

            addLabel(view);
            addControlToView(view);

            


        }


        void Button_Click(object sender, EventArgs e)
        {



            // Subscribed before the picker starts, since its result arrives later through the
            // activity's OnActResult event.
            DashoActivity.act.OnActResult += Act_OnActResult;



            Intent intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);
            // Asks for read permission on the returned URI.
            intent.SetFlags(ActivityFlags.GrantReadUriPermission);
            DashoActivity.act.StartActivityForResult(
                Intent.CreateChooser(intent, "Select Picture"), pickImageId);

        }


        void Act_OnActResult(int requestCode, Result resultCode, Intent data)
        {
            // Attached for one pick: a cancelled pick detaches it too, or a later pick would find it
            // a second time, perhaps after this editor's controls were released.
            if (requestCode == pickImageId)
            {
                DashoActivity.act.OnActResult -= Act_OnActResult;
            }

            if (requestCode == pickImageId && resultCode == Result.Ok)
            {

                if (data != null)
                {
                    var uri = data.Data;
                    // Setting the text fires TextChanged, which reports the text, and then the
                    // Android URI is reported too, so listeners get two calls in that order.
                    editString.Text = "local:" + uri.ToString();
                    OnValueChange?.Invoke(uri);


                }
            }

        }




        public override bool Validate(ref string message)
        {
            return true;
        }

        public override void SetEditorValue(object val)
        {
            if (editString != null)
            {

                // val must be a string or null.
                editString.Text = (string)val;

            }

        }

        public override object GetEditorValue(Type type=null)
        {
            if (editString == null)
            {

                return "";
            }

            // The raw text, including the "local:" prefix after a pick.
            return editString.Text;

        }


        void EditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {

            OnValueChange?.Invoke(e.Text);


        }

 

        protected override void removeControl(DashoLinearLayout view)
        {

            if (editString != null)
            {
                editString.TextChanged -= EditText_TextChanged;
                editTextBool.ReleaseEditor(editString);
                editString = null;
            }

            if (button != null)
            {
                button.RemoveClick(Button_Click);
                buttonBool.ReleaseEditor(button);
                button = null;
            }

            if (layout != null)
            {
                layout.RemoveAllViews();
                linearLayoutBool.ReleaseEditor(layout);
                layout = null;
            }


        }
    }



    /// <summary>
    /// A checkbox whose own text is the label, so no separate label is added.
    /// </summary>
    class BoolEditor : DashoPropEditorBase
    {
        DashoCheckBox checkBox;
        public override Type DEFAULT_NATIVE_TYPE { get; set; } = typeof(bool);
        public BoolEditor(Context context, EditorOptions options):base(context, options)
        {
        }

     
        protected override void createControl(DashoLinearLayout view, int margin)
        {
            this.margin = margin;
            if (control == null)
            {
                checkBox = checkBoxBool.GetEditor(context, "BoolEditor");
                control = checkBox;
                checkBox.Text = Options.Label;
                checkBox.CheckedChange += CheckBox_CheckedChange;

            }


            addControlToView(view);
        }


        public override bool Validate(ref string message) 
        {
            return true;
        }

        public override void SetEditorValue(object val) 
        {
            if (checkBox != null)
            {
                // val must be a boxed bool; changing Checked fires CheckedChange and so
                // OnValueChange.
                checkBox.Checked = (bool)val;
            }
        }

        public override object GetEditorValue(Type type=null) 
        {
            if (checkBox != null)
            {
                return checkBox.Checked;
            }
            // false while the checkbox is not built.
            return false;
        }


        private void CheckBox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {

            OnValueChange?.Invoke(e.IsChecked);

        }


        protected override void removeControl(DashoLinearLayout view)
        {

            if (checkBox != null)
            {
                checkBox.CheckedChange -= CheckBox_CheckedChange;
                checkBoxBool.ReleaseEditor(checkBox);
                checkBox = null;
            }
        }
    }


    /// <summary>
    /// A colour picker button carrying the label; the value is an Android Color.
    /// </summary>
    class ColorEditor : DashoPropEditorBase
    {
        ColorPickerButton selectColorBtn;

        public override Type DEFAULT_NATIVE_TYPE { get; set; } = typeof(Android.Graphics.Color);
        public ColorEditor(Context context, EditorOptions options) : base(context, options) { }


   

      
     
        protected override void createControl(DashoLinearLayout view, int margin)
        {
            this.margin = margin;
            if (control == null)
            {
                selectColorBtn = colorPickerBool.GetEditor(context, "ColorEditor");
                selectColorBtn.Text = Options.Label;
                control = selectColorBtn;
            }
            addControlToView(view);
        }


        public override bool Validate(ref string message)
        {
            return true;
        }

        public override void SetEditorValue(object val)
        {

            selectColorBtn?.SetColor((Color)val);


        }

        public override object GetEditorValue(Type type=null)
        {
            if (selectColorBtn != null)
            {
                return selectColorBtn.SelectedColor;
            }
            // Transparent while the button is not built.
            return Color.Transparent;
        }


        protected override void removeControl(DashoLinearLayout view)
        {

            if (selectColorBtn != null)
            {
                colorPickerBool.ReleaseEditor(selectColorBtn);
                selectColorBtn = null;
            }
        }

        public override string ConvertToString(object val)
        {
            // Stored as the signed decimal ARGB int and parsed back in ConvertFromString, e.g.
            // opaque white is stored as "-1" and comes back as new Color(-1); text that is not an
            // integer makes int.Parse throw.
            return ((Color)val).ToArgb().ToString();
        }

        public override object ConvertFromString(object currentVal, string val, Type type)
        {
            return new Color(int.Parse(val));
        }


    }





    abstract class DashoPropEditorWithChoices:DashoPropEditorBase
    {
        /// <summary>
        /// Assigning a new list calls choicesUpdated so that subclasses can rebuild their adapters;
        /// adding to or removing from the current list calls nothing.
        /// </summary>
        public List<object> Choices
        {
            get { return choices; }
            set
            {
                choices = value;
                choicesUpdated();
            }
        }
        List<object> choices = new List<object>();

        public DashoPropEditorWithChoices(Context context, EditorOptions options) : base(context, options)
        {
        }


        protected virtual void choicesUpdated() { }


    }



    /// <summary>
    /// Edits a Length through its text, with an optional custom-value checkbox that enables or
    /// disables the field.
    /// </summary>
    class LengthEditor : DashoPropEditorBase
    {
        DashoTextEdit editLength;
        public override Type DEFAULT_NATIVE_TYPE { get; set; } = typeof(Dasho.Common.Length);
        DashoLinearLayout layout;
        public LengthEditor(Context context, EditorOptions options): base(context, options){}

        protected override void createControl(DashoLinearLayout view, int margin)
        {
            this.margin = margin;
            if (control == null)
            {
                layout = linearLayoutBool.GetEditor(context, "LengthEditorContainer");
                layout.Orientation = Orientation.Horizontal;
                control = layout;
                editLength = editTextBool.GetEditor(context,"LengthEditor");
                editLength.TextChanged += EditText_TextChanged;
                // Starts enabled only with CustomValueEnabled; removeControl sets Enabled back to
                // true before release, so the pooled field is not left disabled for its next user.
                editLength.Enabled = Options.CustomValueEnabled;
                if (Options.ShowCustomValueCheckBox)
                {
                    // When shown, the checkbox comes before the field in the row.
                    layout.AddView(getCustomValueCheckBox());
                }
                layout.AddView(editLength);
                editLength.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent, 1f);
            }

            
            addLabel(view);
            addControlToView(view);
        }


        public override bool Validate(ref string message)
        {
            bool isValid = true;
            // Only empty text fails, and then the message gets a new line naming the label; any
            // other text passes.
            if (editLength != null && editLength.Text == "")
            {
                isValid = false;

                message += "\n" + Options.Label + " " + (control.Resources.GetString(Resource.String.field_shouldNotBeEmty));
            }
            return isValid;
        }

        public override void SetEditorValue(object val)
        {
            if (editLength != null)
            {
                
                editLength.Text = val.ToString();

            }

        }

        public override object GetEditorValue(Type type=null)
        {
            if(editLength==null)
            {

                return "";
            }

            // The raw text, not a Length; "" when the field is not built.
            return editLength.Text;
            

            
        }

        void EditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {

            OnValueChange?.Invoke(e.Text);


        }


        protected override void removeControl(DashoLinearLayout view)
        {

            if (editLength != null)
            {
                editLength.Enabled = true;
                editLength.TextChanged -= EditText_TextChanged;
                editTextBool.ReleaseEditor(editLength);
                editLength = null;
            }

            if (layout != null)
            {
                layout.RemoveAllViews();
                layout.Orientation = Orientation.Vertical;
                linearLayoutBool.ReleaseEditor(layout);
                layout = null;
            }


        }

        public override object ConvertFromString(object currentVal, string val, Type type)
        {
            // Same pattern as in VPConditionEditor: the text is set into the current Length in
            // place and a Handled marker is returned; otherwise a new Length starting at "0p"
            // takes the text.
            if (currentVal != null)
            {
                ((Dasho.Common.Length)currentVal).Set(val);
                return new Handled();
            }

            Dasho.Common.Length length = new Dasho.Common.Length(context, "0p", null);
            length.Set(val);
            return length;
        }

        protected override void SetCustomValueCheckBox_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            // The base handling runs first, then the field follows the box: checked enables it.
            base.SetCustomValueCheckBox_CheckedChange(sender, e);
            if (editLength != null)
            {
                editLength.Enabled = e.IsChecked;
            }

        }
    }


    /// <summary>
    /// Edits a number as text, converted to the requested type when it is read.
    /// </summary>
    class NumberEditor : DashoPropEditorBase
    {
        DashoTextEdit editNumber;
        public override Type DEFAULT_NATIVE_TYPE { get; set; } = typeof(double);
        DashoLinearLayout layout;
        public NumberEditor(Context context, EditorOptions options) : base(context, options)
        {


        }



        protected override void createControl(DashoLinearLayout view, int margin)
        {
            this.margin = margin;
            if (control == null)
            {
                layout = linearLayoutBool.GetEditor(context, "NumberEditorContainer");
                layout.Orientation = Orientation.Horizontal;
                control = layout;
                editNumber = editTextBool.GetEditor(context, "NumberEditor");
                editNumber.InputType = InputTypes.NumberFlagSigned | InputTypes.NumberFlagDecimal;
                editNumber.TextChanged += EditText_TextChanged;
                editNumber.Enabled = Options.CustomValueEnabled;
                if (Options.ShowCustomValueCheckBox)
                {
                    layout.AddView(getCustomValueCheckBox());
                }
                layout.AddView(editNumber);
                editNumber.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent, 1f);

            }


            addLabel(view);
            addControlToView(view);
        }


        public override bool Validate(ref string message)
        {
            bool isValid = true;
            // null when the field is not built, which passes.
            string number = editNumber == null ? null : editNumber.Text;
            // Empty text fails. Text ending in p, d or % passes only if the rest parses as a
            // float, e.g. "12.5%" passes while "abc%" and "%" fail. Text without such a suffix
            // passes whatever it holds.
            if (number == "")
            {
                isValid = false;

                message += "\n" + Options.Label + " " + control.Resources.GetString(Resource.String.field_shouldNotBeEmty);

            }
            else
           if (number != null && number.Length > 0 && "pd%".Contains(number[number.Length - 1]))
            {
                float val;
                if (!float.TryParse(number.Remove(number.Length - 1), out val))
                {
                    isValid = false;
                    message += "\n" + Options.Label + " " + control.Resources.GetString(Resource.String.field_isNotNumber);
                }

            }
            return isValid;
        }

        public override void SetEditorValue(object val)
        {
            if (editNumber != null)
            {

                editNumber.Text = val.ToString();

            }

        }


        object convertStringToType(Type type, string val)
        {
            // Empty text or a null type gives 0 as an int; otherwise the type's converter parses
            // the text, e.g. typeof(double) and "2.5" give 2.5, and unconvertible text throws.
            if (val == "")
            {
                return 0;
            }

            if (type == null)
            {
                return 0;
            }


            return System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromString(val);



        }

        public override object GetEditorValue(Type type=null)
        {
            // Before the field is built, "0" is converted, giving 0 of the requested type.
            return convertStringToType(type,editNumber != null ? editNumber.Text : "0");

            
        }


        void EditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {

            OnValueChange?.Invoke(e.Text);


        }


        protected override void removeControl(DashoLinearLayout view)
        {

            if (editNumber != null)
            {
                editNumber.TextChanged -= EditText_TextChanged;
                // Re-enabled before release, so the pooled field is not left disabled.
                editNumber.Enabled = true;
                editTextBool.ReleaseEditor(editNumber);
                editNumber = null;
            }

            if (layout != null)
            {
                layout.RemoveAllViews();
                layout.Orientation = Orientation.Vertical;
                linearLayoutBool.ReleaseEditor(layout);
                layout = null;
            }


        }

        protected override void SetCustomValueCheckBox_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            base.SetCustomValueCheckBox_CheckedChange(sender, e);
            if (editNumber != null)
            {
                editNumber.Enabled = e.IsChecked;
            }


        }
    }

    /// <summary>
    /// A spinner over Choices whose value is the selected position.
    /// </summary>
    class SingleChoiceEditor : DashoPropEditorWithChoices
    {

        DashoSpinner spinner; 
        public override Type DEFAULT_NATIVE_TYPE { get; set; } = typeof(int);
        /// <summary>
        /// Changes only through ItemSelected: SetEditorValue moves the spinner, and index follows
        /// once the spinner reports the new selection.
        /// </summary>
        int index = -1;
        public SingleChoiceEditor(Context context, EditorOptions options):base(context, options)
        {


        }

  
        protected override void choicesUpdated()
        {
            base.choicesUpdated();
            if (spinner != null)
            {
                spinner.Adapter = new ArrayAdapter<String>(context, Android.Resource.Layout.SimpleSpinnerItem, Choices.Cast<String>().ToList());
            }
        }

        protected override void createControl(DashoLinearLayout view, int margin)
        {
            this.margin = margin;
            if (control == null)
            {
                spinner = spinnerBool.GetEditor(context, "SingleChoiceEditor");
                spinner.Adapter = new ArrayAdapter<String>(context, Android.Resource.Layout.SimpleSpinnerItem, Choices.Cast<String>().ToList());
                spinner.Prompt = Options.Label;
                spinner.ItemSelected += Spinner_ItemSelected;
                control = spinner;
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
            // val must be a boxed int.
            spinner?.SetSelection((int)val);
        }

        public override object GetEditorValue(Type type=null)
        {
            // The last reported position, or -1 before any.
            return index;
        }





        void Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            index = e.Position;
            OnValueChange?.Invoke(index);


        }

        protected override void removeControl(DashoLinearLayout view)
        {

            if (spinner != null)
            {

                // The adapter is disposed and the handler unhooked before the spinner goes back to
                // the pool.
                spinner.Adapter.Dispose();
                spinner.ItemSelected -= Spinner_ItemSelected;
                spinnerBool.ReleaseEditor(spinner);
                spinner = null;
            }
        }
    }
}
