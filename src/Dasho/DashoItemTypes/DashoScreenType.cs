/*
 * Item type with index -1 whose constructor turns off changing type, deleting, dragging, flipping,
 * resizing and rotating while leaving adding on. It derives from DashoTypeBase directly, so its
 * props are the base color, image, border and rounding list plus an AllowAdd toggle.
 */
using System;
using Android.Content;

namespace Dasho.DashoItemTypes
{
    class DashoScreenType : DashoTypeBase
    {
        public const int TYPE_INDEX = -1;

        /// <summary>
        /// These run after the base constructor, so they override any permissions copied from
        /// oldType; the flip, drag, resize, rotate and delete setters each raise
        /// OnPermissionsChanged.
        /// </summary>
        public DashoScreenType(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
        {
            AllowChangeType = false;

            AllowAdd = true;
            AllowDelete = false;
        
            AllowDrag = false;
            AllowFlip = false;
            AllowResize = false;
            AllowRotate = false;

            
        }

     
        protected override void addCustomProps()
        {
            AddProp("Permissions", new DashoProp(typeof(DashoPropEditors.BoolEditor), Context, this, nameof(AllowAdd),
                Context.Resources.GetString(Resource.String.DashoBase_AllowAdd), null, null) { Advanced = true });
        }
    }
}
