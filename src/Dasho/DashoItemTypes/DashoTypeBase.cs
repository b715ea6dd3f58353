/*
 * Shared base for item types: it holds the item, its Context, a background view, permission flags,
 * border and rounding lengths, and the editable props with their named groups. The constructor
 * runs initBeforeAddingProps, then either takes over the permissions, background view and lengths
 * of a previous type or creates defaults. Props are not built there; they are built later when
 * AddProps is called. Clean detaches the background view from the item's BorderView and cleans the
 * length bindings only when the item is being deleted.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Dasho.Common;
using Dasho.DashoPropEditors;

namespace Dasho.DashoItemTypes
{
    abstract class DashoTypeBase : IHasProps
    {
        public DashoBase DashoItem { get; set; }

        /// <summary>
        /// Props holds every prop in the order it was added, grouped or not; PropsGroups holds one
        /// group per distinct non-empty name.
        /// </summary>
        public List<DashoProp> Props { get; set; } = new List<DashoProp>();
        public List<DashoPropsGroup> PropsGroups { get; set; } = new List<DashoPropsGroup>();

        public Context Context { get; set; }

        /// <summary>
        /// Background view, shared by reference with the old type on a type change; the constructor
        /// adds its ImageView to DashoItem.BorderView.
        /// </summary>
        public RoundedImageView BackBG { get; set; }

        public bool AllowChangeType { get; set; } = true;
        public bool AllowAdd { get; set; } = true;

        /// <summary>
        /// Each of these backing fields defaults to true, and its setter raises
        /// OnPermissionsChanged even when the value does not change.
        /// </summary>
        private bool allowFlip = true;

        public bool AllowFlip
        {
            get { return allowFlip; }
            set { allowFlip = value; onPermissionChanged(); }
        }

        private bool allowDrag = true;

        public bool AllowDrag
        {
            get { return allowDrag; }
            set { allowDrag = value; onPermissionChanged(); }
        }

        private bool allowRotate = true;

        public bool AllowRotate
        {
            get { return allowRotate; }
            set { allowRotate = value; onPermissionChanged(); }
        }

        private bool allowResize = true;

        public bool AllowResize
        {
            get { return allowResize; }
            set { allowResize = value; onPermissionChanged(); }
        }

        private bool allowDelete = true;

        public bool AllowDelete
        {
            get { return allowDelete; }
            set { allowDelete = value; onPermissionChanged(); }
        }

        /// <summary>
        /// Raised by the flip, drag, rotate, resize and delete setters; AllowAdd and
        /// AllowChangeType do not raise it. Copies made inside the constructor fire it before any
        /// outside code can have subscribed.
        /// </summary>
        public event System.Action OnPermissionsChanged;

        public Length BorderWidth { get; set; }
        public Length RoundHorizontal { get; set; }
        public Length RoundVertical { get; set; }

        /// <summary>
        /// initBeforeAddingProps runs first, so an override sees DashoItem and Context but not yet
        /// BackBG or the lengths; being a virtual call from this constructor, it also runs before
        /// the derived constructor body.
        /// </summary>
        public DashoTypeBase(Context context, DashoBase dashoItem, DashoTypeBase oldType = null)
        {
            Context = context;
            DashoItem = dashoItem;
            initBeforeAddingProps(dashoItem);
            cloneOldTypeOrCreate(oldType);
        }

        /// <summary>
        /// Props are not created in the constructor; DashoTypeFactory calls this when its AddProps
        /// flag is set, otherwise the caller must.
        /// </summary>
        public void AddProps()
        {
            addProps();
        }

        /// <summary>
        /// Order matters: BackBG must exist before the border and rounding lengths are created,
        /// because their OnChange handlers write into BackBG.
        /// </summary>
        protected virtual void cloneOldTypeOrCreate(DashoTypeBase oldType)
        {
            cloneOldTypePermissions(oldType);
            cloneOldTypeBackBG(oldType);
            cloneBorderAndRoundingOrCreate(oldType);


        }

        /// <summary>
        /// With an old type the same Length instances are reused, and their OnChange handlers still
        /// point at the BackBG they were created with, which the clone also reuses.
        /// </summary>
        private void cloneBorderAndRoundingOrCreate(DashoTypeBase oldType)
        {
            if (oldType != null)
            {
                BorderWidth = oldType.BorderWidth;
                RoundHorizontal = oldType.RoundHorizontal;
                RoundVertical = oldType.RoundVertical;
                return;
            }

            initBorderAndRounding();
        }

        protected virtual void initBeforeAddingProps(DashoBase dashoItem)
        {

        }

        /// <summary>
        /// Without an old type a new view is made with a dark grey background (40, 40, 40 at full
        /// alpha) and a red border.
        /// </summary>
        private void cloneOldTypeBackBG(DashoTypeBase oldType)
        {
            if (oldType != null)
            {
                if (oldType != null)
                    BackBG = oldType.BackBG;
            }
            else
            {
                BackBG = new RoundedImageView(Context);

                BackBG.BackgroundColor = Color.Argb(255, 40, 40, 40);

                BackBG.BorderColor = Color.Red;


            }

            // Runs in both branches, so even a reused view is attached to the item's BorderView;
            // removeAddedViews removes it again.
            DashoItem.BorderView.AddView(BackBG.ImageView);
        }

        /// <summary>
        /// Each Length starts at "0p", gets an OnChange handler that copies it to BackBG, and
        /// registers the item's W and H for percentage values; the handler and the references are
        /// set before the default. The defaults are "2d" for the border and "10%w" and "10%h" for
        /// the rounding. RoundVertical registers H first through AddPercentOfHW.
        /// </summary>
        private void initBorderAndRounding()
        {
            BorderWidth = new Length(Context, "0p");
            BorderWidth.OnChange += (length) => { BackBG.BorderWidth = length; };
            BorderWidth.AddPercentOfWH(DashoItem.W, DashoItem.H);
            BorderWidth.Set("2d");

            RoundHorizontal = new Length(Context, "0p");
            RoundHorizontal.OnChange += (length) => { BackBG.RoundHorizontal = length; };
            RoundHorizontal.AddPercentOfWH(DashoItem.W, DashoItem.H);
            RoundHorizontal.Set("10%w");

            RoundVertical = new Length(Context, "0p");
            RoundVertical.OnChange += (length) => { BackBG.RoundVertical = length; };
            RoundVertical.AddPercentOfHW(DashoItem.H, DashoItem.W);
            RoundVertical.Set("10%h");

        }

        /// <summary>
        /// Without an old type nothing is copied, so every flag keeps its default of true.
        /// </summary>
        private void cloneOldTypePermissions(DashoTypeBase oldType = null)
        {
            if (oldType != null)
            {
                AllowFlip = oldType.AllowFlip;
                AllowDrag = oldType.AllowDrag;
                AllowRotate = oldType.AllowRotate;
                AllowResize = oldType.AllowResize;
                AllowAdd = oldType.AllowAdd;
                AllowDelete = oldType.AllowDelete;
                AllowChangeType = oldType.AllowChangeType;
            }
        }

        private void onPermissionChanged()
        {
            OnPermissionsChanged?.Invoke();
        }

        /// <summary>
        /// A null or empty group name puts the prop only into Props; any other name also adds it to
        /// that group, which is created on first use. The prop is returned so callers can use it as
        /// a VisibilityProp or set its Choices.
        /// </summary>
        public DashoProp AddProp(string groupName, DashoProp prop)
        {
            if (groupName != null && groupName != "")
            {
                createPropsGroupIfNotExists(groupName).AddProp(prop);
            }

            Props.Add(prop);
            return prop;
        }

        /// <summary>
        /// Looks up the group by exact name and returns the first match, so each name maps to at
        /// most one group created here.
        /// </summary>
        protected DashoPropsGroup createPropsGroupIfNotExists(string groupName)
        {
            DashoPropsGroup pg = null;

            pg = PropsGroups.FirstOrDefault(q => q.Name == groupName);
            if (pg == null)
            {
                pg = new DashoPropsGroup(groupName, Context);
                PropsGroups.Add(pg);
            }

            return pg;
        }

        protected abstract void addCustomProps();
        /// <summary>
        /// Default list: background color and image with no group, then border color and width,
        /// then both rounding lengths, then the subclass hook.
        /// </summary>
        protected virtual void addProps()
        {
            AddProp("", new DashoProp(typeof(ColorEditor), Context, BackBG, nameof(BackBG.BackgroundColor),
                Context.Resources.GetString(Resource.String.Common_Color)));

            AddProp("", new DashoProp(typeof(ImageSelectorEditor), Context, BackBG, nameof(BackBG.Url),
                Context.Resources.GetString(Resource.String.Common_Url)) { Advanced = false });

            AddProp("Border", new DashoProp(typeof(ColorEditor), Context, BackBG, nameof(BackBG.BorderColor),
                Context.Resources.GetString(Resource.String.Common_BorderColor)));

            AddProp("Border", new DashoProp(typeof(DashoPropEditors.LengthEditor), Context, this, nameof(BorderWidth),
                Context.Resources.GetString(Resource.String.Common_BorderWidth)));

            AddProp("Rounded", new DashoProp(typeof(DashoPropEditors.LengthEditor), Context, this, nameof(RoundHorizontal),
                            Context.Resources.GetString(Resource.String.Common_RoundHorizontal)));

            AddProp("Rounded", new DashoProp(typeof(DashoPropEditors.LengthEditor), Context, this, nameof(RoundVertical),
                Context.Resources.GetString(Resource.String.Common_RoundVertical)));

            addCustomProps();
        }



        /// <summary>
        /// The view is detached first, then the bindings are cleaned.
        /// </summary>
        public virtual void Clean(bool deleteItem)
        {
            removeAddedViews();
            cleanbindings(deleteItem);
        }



        protected virtual void removeAddedViews()
        {
            DashoItem.BorderView.RemoveView(BackBG.ImageView);
        }

        /// <summary>
        /// The lengths are cleaned only when deleting; otherwise they stay usable, because a type
        /// built next with this one as oldType takes over the same instances.
        /// </summary>
        protected virtual void cleanbindings(bool deleteItem)
        {
            if (deleteItem)
            {
                BorderWidth.Clean();
                RoundVertical.Clean();
                RoundHorizontal.Clean();
            }
        }

        /// <summary>
        /// Both draw hooks are empty here; subclasses override them to paint in front of or behind
        /// the item.
        /// </summary>
        public virtual void DrawFront(Canvas canvas, DrawArea drawArea)
        {

        }

        public virtual void DrawBack(Canvas canvas, DrawArea drawArea)
        {

        }

        /// <summary>
        /// After the settings are saved the item's back layer is redrawn so that edited background
        /// values show.
        /// </summary>
        public virtual void AfterSettingsSave()
        {
            DashoItem.RedrawBack();
        }
    }
}
