/*
 * Property editor that picks one item from grouped choices in a searchable group list and reports
 * the chosen item's integer index. Choices must be ItemsGroup objects. Selections are forwarded
 * through OnValueChange. Removal clears the items, removes the handler and returns the control to
 * its holder.
 */
using System;
using Android.Content;
using System.Linq;
using Dasho.Common.GroupList;
using Android.Text;
using static Dasho.DashoPropEditors.DashoPropEditorBase;
using Android.Views;
using Dasho.UIControlsWrappers;
using Android.Media;
using Dasho.Common;
using static Android.Views.ViewGroup;
using Android.Util;

namespace Dasho.DashoPropEditors
{
    internal class SingleChoiceGroupedSearchEditor : DashoPropEditorWithChoices
    {
        GroupListControl groupListControl;

        public override Type DEFAULT_NATIVE_TYPE { get; set; } = typeof(Int32);

        public SingleChoiceGroupedSearchEditor(Context context, EditorOptions options) : base(context, options)
        {
        }

        protected override void createControl(DashoLinearLayout view, Int32 margin)
        {
            this.margin = margin;
            if (control == null)
            {
                groupListControl = groupListControlBool.GetEditor(context, "SingleChoiceEditorSearch");
                // The cast requires every choice to be an ItemsGroup.
                groupListControl.Items = Choices.Cast<ItemsGroup>().ToList();
                groupListControl.Text = this.Options.Label;
                groupListControl.ItemSelected += GroupListControl_ItemSelected;
                this.control = groupListControl;
            }

            addLabel(view);
            addControlToView(view);
        }

        public override bool Validate(ref string message)
        {
            return true;
        }

        public override void SetShowAdvancedSettings(bool val)
        {
            // Requires createControl to have run, because groupListControl is null before that.
            this.groupListControl.ShowAdvanced = val;
        }

        public override void SetEditorValue(object val)
        {
            if (this.groupListControl != null)
            {
                // val must be a boxed int, since unboxing any other type fails.
                this.groupListControl.SelectItem((int)val);
            }
        }

        public override object GetEditorValue(Type type = null)
        {
            // Returns -1 when no control exists, the same value StateImageButton uses for no app
            // chosen.
            if (this.groupListControl == null)
                return -1;
            // Returns the selected item's Index property rather than its position in the list.
            return this.groupListControl.SelectedItem().Index;
        }

        private void GroupListControl_ItemSelected(GroupListControl sender, int index)
        {
            this.OnValueChange?.Invoke(index);
        }

        protected override void removeControl(DashoLinearLayout view)
        {
            if (this.groupListControl != null)
            {
                // The items are cleared before the control is returned, so the next user does not
                // see this editor's choices.
                this.groupListControl.Items.Clear();
                this.groupListControl.ItemSelected -= GroupListControl_ItemSelected;
                groupListControlBool.ReleaseEditor(groupListControl);
                this.groupListControl = null;
            }
        }
    }
}
