/*
 * Builds the full list of editable properties for standard item types: background color and image,
 * permission toggles, size, border, rounding, position and angle, then the subclass hook. The bool
 * props for the resize, drag and rotate permissions are kept and set as the VisibilityProp of the
 * size, position and angle props, so each of those editors depends on its permission toggle. The
 * color, image, border and rounding entries match the base class list, and this override adds the
 * permission, size and position entries around them.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Dasho.DashoPropEditors;

namespace Dasho.DashoItemTypes
{
    class DashoItemTypeBase : DashoTypeBase
    {
        public DashoItemTypeBase(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
        {

        }

        /// <summary>
        /// Replaces DashoTypeBase.addProps instead of calling it, so the shared entries are
        /// repeated here; addCustomProps is called last so subclass props come after all of these.
        /// </summary>
        protected override void addProps()
        {
            // An empty group name makes AddProp put the prop only into the flat Props list,
            // outside any PropsGroup.
            AddProp("", new DashoProp(typeof(ColorEditor), Context, BackBG, nameof(BackBG.BackgroundColor),
                Context.Resources.GetString(Resource.String.Common_Color)));

            AddProp("", new DashoProp(typeof(ImageSelectorEditor), Context, BackBG, nameof(BackBG.Url),
                Context.Resources.GetString(Resource.String.Common_Url)) { Advanced = false });


            // The change-type toggle is created under Permissions but marked invisible and
            // NeverShow, so it is never offered in the editor.
            var hasPermissions = AddProp("Permissions", new DashoProp(typeof(BoolEditor), Context, this, nameof(AllowChangeType),
                Context.Resources.GetString(Resource.String.DashoBase_AllowChangeType)) { Advanced = true });
            hasPermissions.Visible = false;
            hasPermissions.NeverShow = true;
            Props.Add(hasPermissions);

            // Kept because it is the VisibilityProp of the W and H props below, tying the size
            // editors to AllowResize.
            var hasResizePermissions = AddProp("Permissions", new DashoProp(typeof(BoolEditor), Context, this, nameof(AllowResize),
                Context.Resources.GetString(Resource.String.DashoBase_AllowResize)) { Advanced = true });

            // W and H are bound to the DashoItem itself, not to this type object or its background
            // view.
            AddProp("Size", new DashoProp(typeof(LengthEditor), Context, DashoItem, nameof(DashoItem.W),
                Context.Resources.GetString(Resource.String.Common_W)) { VisibilityProp = hasResizePermissions });

            AddProp("Size", new DashoProp(typeof(LengthEditor), Context, DashoItem, nameof(DashoItem.H),
                Context.Resources.GetString(Resource.String.Common_H)) { VisibilityProp = hasResizePermissions });

            AddProp("Border", new DashoProp(typeof(ColorEditor), Context, BackBG, nameof(BackBG.BorderColor),
                Context.Resources.GetString(Resource.String.Common_BorderColor)));

            AddProp("Border", new DashoProp(typeof(DashoPropEditors.LengthEditor), Context, this, nameof(BorderWidth),
                Context.Resources.GetString(Resource.String.Common_BorderWidth)));

            AddProp("Rounded", new DashoProp(typeof(DashoPropEditors.LengthEditor), Context, this, nameof(RoundHorizontal),
                            Context.Resources.GetString(Resource.String.Common_RoundHorizontal)));

            AddProp("Rounded", new DashoProp(typeof(DashoPropEditors.LengthEditor), Context, this, nameof(RoundVertical),
                Context.Resources.GetString(Resource.String.Common_RoundVertical)));

            // Kept as the VisibilityProp of X and Y, so the position editors follow AllowDrag.
            var hasMovePermissions = AddProp("Permissions", new DashoProp(typeof(BoolEditor), Context, this, nameof(AllowDrag),
                Context.Resources.GetString(Resource.String.DashoBase_AllowDrag)) { Advanced = true });

            AddProp("Position", new DashoProp(typeof(LengthEditor), Context, DashoItem, nameof(DashoItem.X),
             Context.Resources.GetString(Resource.String.Common_X)) { Advanced = false, VisibilityProp = hasMovePermissions });

            AddProp("Position", new DashoProp(typeof(LengthEditor), Context, DashoItem, nameof(DashoItem.Y),
             Context.Resources.GetString(Resource.String.Common_Y)) { Advanced = false, VisibilityProp = hasMovePermissions });

            // Kept as the VisibilityProp of Angle; Angle uses a NumberEditor, unlike the
            // Length-based position and size props.
            var hasRotatePermissions = AddProp("Permissions", new DashoProp(typeof(BoolEditor), Context, this, nameof(AllowRotate),
                Context.Resources.GetString(Resource.String.DashoBase_AllowRotate)) { Advanced = true });

            AddProp("Position", new DashoProp(typeof(NumberEditor), Context, DashoItem, nameof(DashoItem.Angle),
                Context.Resources.GetString(Resource.String.Common_Angle)) { Advanced = false, VisibilityProp = hasRotatePermissions });
            AddProp("Permissions", new DashoProp(typeof(BoolEditor), Context, this, nameof(AllowDelete),
                Context.Resources.GetString(Resource.String.DashoBase_AllowDelete)) { Advanced = true });

            addCustomProps();
        }

        /// <summary>
        /// No extra props by default; subclasses override this to append theirs after the standard
        /// list.
        /// </summary>
        protected override void addCustomProps()
        {
        }
    }
}
