/*
 * Implements the view behind every dashboard element. Each instance owns a frame layout with
 * stacked draw areas, and their painting is handed to a DashoTypeBase chosen by an integer type
 * index plus a custom-type GUID from the static DashoTypes catalog. Instances nest, and the Items
 * list mirrors the child views, so XML saving and loading, edit mode and the long-press menu all
 * recurse through that tree. A long press builds a fresh PopUp for switching type, toggling edit
 * mode, opening settings, adding a child or storing the current setup as the default for its
 * catalog entry. While editing, touch and size events turn the scale, rotate, flip, delete and
 * settings buttons on and off according to the type's allowances and the element's size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Dasho.Common;
using Dasho.DashoItemParents;
using Dasho.DashoItemTypes;
using Xamarin.Essentials;

namespace Dasho
{
    /// <summary>
    /// Each instance is both a view and a node in the element tree. The edit-mode and menu code
    /// treats type indices of zero or below as containers whose children do most of the work, while
    /// positive indices get their own control buttons.
    /// </summary>
    internal class DashoBase : SettingsableItem
    {
        /// <summary>
        /// Built lazily by getMain and rebuilt whenever reading it throws; it holds the three draw
        /// areas.
        /// </summary>
        protected FrameLayout mainLayout;

        /// <summary>
        /// Recreated on every long press by initPopUp, so its buttons reflect the state at the
        /// moment the menu opens.
        /// </summary>
        protected PopUp popUp;

        /// <summary>
        /// A new settings popup is constructed for the current DashoType each time settings are
        /// requested.
        /// </summary>
        protected DashoItemSettingsPopUp settingsPopUp;

        /// <summary>
        /// Shared by all instances and filled once by the first constructor. Lookups match on Index
        /// and GUID, and the type spinner's positions index straight into this list.
        /// </summary>
        public static List<DashoTypePojo> DashoTypes =
            new List<DashoTypePojo>();
     
        public DashoTypeBase DashoType { get; set; }
        /// <summary>
        /// Opacity given to the main layout while this element is in edit mode; StopEdit restores
        /// it to 1.
        /// </summary>
        public float EditModeAlpha { get; set; } = 0.5f;
        /// <summary>
        /// A container can have this raised by a child entering edit mode, even though its own
        /// buttons stay off.
        /// </summary>
        public bool EditMode { get; protected set; } = false;

        /// <summary>
        /// Because it starts at -10, the constructor's first assignment of any other index never
        /// hits setType's early return.
        /// </summary>
        protected int selectedDashoType=-10;

        /// <summary>
        /// Assigning goes through setType, which rebuilds DashoType only when the index or the
        /// custom GUID has changed.
        /// </summary>
        public int SelectedDashoType
        {
            get=>selectedDashoType;
            set
            {
                setType(value);
            }
        }

        private Color backgroundColor = Color.Transparent;

        /// <summary>
        /// Setting the value repaints BackView at once, so BackView must already have been created
        /// by getMain.
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
                BackView.SetBackgroundColor(backgroundColor);
            }
        }

        public DashoData Data { get; set; }

        public DrawArea BackView { get; private set; }

        public DrawArea FrontView { get; private set; }

        public DrawArea BorderView { get; private set; }

        /// <summary>
        /// Catalog entry whose GUID picks up saved defaults; setType compares its GUID with
        /// SelectedCustomTypeGUID.
        /// </summary>
        public DashoTypePojo CustomType { get; set; } = new DashoTypePojo();

        /// <summary>
        /// AddToParent and RemoveFromParent keep this list in step with the child views;
        /// serialisation and edit mode walk it.
        /// </summary>
        public List<DashoBase> Items { get; set; } = new List<DashoBase>();

        /// <summary>
        /// The catalog is filled before the type is set because setType searches it. Size changes
        /// on W and H re-check which control buttons still fit.
        /// </summary>
        public DashoBase(Context context, int dashoType = DashoEmptyType.TYPE_INDEX) : base(context)
        {
            addTypes();
            SelectedDashoType = dashoType;
            attachLongClickEvent();

            getMain().Click += DashoBase_Click;
            DeleteImageResource=Resource.Drawable.delete;
            ScaleImageResource=Resource.Drawable.resolution;
            RotateImageResource=Resource.Drawable.rotate_right;
            FlipImageResource=Resource.Drawable.flip;
            SettingsImageResource = Resource.Drawable.settings;
            ShowBorder = false;
            ShowSettings += DashoBase_ShowSettings;
            OnDown += DashoBase_OnDown;
            OnUp += DashoBase_OnUp;
            W.OnChange += ShowHideControlButtons;
            H.OnChange += ShowHideControlButtons;
        }

        /// <summary>
        /// Tapping the main layout ends edit mode for this element and, through StopEdit's
        /// recursion, for all its descendants.
        /// </summary>
        private void DashoBase_Click(object sender, EventArgs e)
        {
            StopEdit();
        }
        /// <summary>
        /// Writes an element named after the runtime class. It carries the type index, a
        /// custom-type GUID (the caller's value when not empty, else this instance's own) and one
        /// attribute per property. When withChilds is true, children are appended recursively.
        /// LoadXmlElement reads the same shape back.
        /// </summary>
        public XmlElement GetXmlElement(XmlDocument doc, string customType = "", bool withChilds = true)
        {
            XmlElement ele = doc.CreateElement(this.GetType().Name);
            XmlAttribute attr_container_type=doc.CreateAttribute("DashoType");
            attr_container_type.Value = this.SelectedDashoType + "";
            ele.Attributes.Append(attr_container_type);
            XmlAttribute attr_customType = doc.CreateAttribute("CustomType");
            if (customType == "")
                attr_customType.Value = CustomType.GUID;
            else
                attr_customType.Value = customType;
            ele.Attributes.Append(attr_customType);
            if(DashoType.Props!=null)
                foreach(var c in DashoType.Props)
                    ele.Attributes.Append(c.GetXmlAttr(doc));
            // Nested calls use the default arguments, so each child writes its own CustomType GUID
            // and its full subtree.
            if (Items != null & withChilds)
                foreach (var c in this.Items)
                    ele.AppendChild(c.GetXmlElement(doc));
            return ele;
        }

        /// <summary>
        /// Restores this element's property values from the attributes, then builds one DashoItem
        /// per child element. Loading errors go to DashoScreens instead of stopping the remaining
        /// children.
        /// </summary>
        public void LoadXmlElement(XmlElement ele)
        {
            if (DashoType.Props != null)
                foreach (var c in DashoType.Props)
                    c.SetXmlAttrToValue(ele);
            if (ele.ChildNodes != null)
                foreach (XmlElement item in ele.ChildNodes)
                {
                    try
                    {
                        // Attaching first puts the item in Items before its type is set. An item
                        // with neither type attribute stays attached with the type its constructor
                        // gave it.
                        DashoItem dashoItem = new DashoItem(Context);
                        dashoItem.AddToParent(this);
                        bool foundType = false;
                        if (item.HasAttribute("DashoType"))
                        {
                            XmlAttribute attr_dashoType = item.Attributes["DashoType"];
                            // Setting the index runs setType with the item's current CustomType,
                            // before the GUID below is resolved.
                            dashoItem.SelectedDashoType = int.Parse(attr_dashoType.Value);
                            foundType = true;
                        }
                        if (item.HasAttribute("CustomType"))
                        {
                            XmlAttribute attr_customType = item.Attributes["CustomType"];
                            // Resolution falls back in order: matching GUID, then the first entry
                            // with the same index, then catalog entry 0. For example, an unknown
                            // GUID with DashoType 6 picks the first entry with Index 6, the
                            // built-in app launcher.
                            dashoItem.CustomType = DashoTypes
                                .FirstOrDefault(a => a.GUID == attr_customType.Value);

                            if (dashoItem.CustomType == null)
                            {
                                dashoItem.CustomType = DashoTypes
                                     .FirstOrDefault(a => a.Index == dashoItem.SelectedDashoType);
                                if (dashoItem.CustomType == null) { dashoItem.CustomType = DashoTypes[0]; }

                            }
                            foundType = true;
                        }

                        if (foundType)
                        {
                            // Elements with nested children load on the calling thread, so their
                            // subtree is built in order. Leaf elements are loaded on the UI thread,
                            // queued when the load runs on another thread, as a theme's does. Whether
                            // the factory gave the type its props is read now, before a load that
                            // ends switches the factory's flag on.
                            bool factoryGaveProps = DashoTypeFactory.AddProps;
                            if (item.HasChildNodes)
                            {
                                try
                                {
                                    // Recording the GUID makes a later assignment of the same
                                    // index and custom type return early in setType. AddProps runs
                                    // first (unless the factory already gave the type its props)
                                    // so the property list exists for LoadXmlElement to fill, and
                                    // AfterSettingsSave then applies the loaded values.
                                    dashoItem.SelectedCustomTypeGUID = dashoItem.CustomType.GUID;
                                    if (!factoryGaveProps) dashoItem.DashoType.AddProps();
                                    dashoItem.LoadXmlElement(item);
                                    dashoItem.DashoType.AfterSettingsSave();
                                    // Each item that loads without error advances the shared
                                    // loading progress.
                                    DashoScreens.IncreaseLoadingProgeressAndClose(1);
                                }
                                catch (Exception ex)
                                {
                                    DashoScreens.SetLoadingErrorMessage(ex);
                                }
                            }
                            else
                                DashoActivity.act.RunOnUiThread(() =>
                                {
                                    try
                                    {
                                        dashoItem.SelectedCustomTypeGUID = dashoItem.CustomType.GUID;
                                        if (!factoryGaveProps) dashoItem.DashoType.AddProps();
                                        dashoItem.LoadXmlElement(item);
                                        dashoItem.DashoType.AfterSettingsSave();
                                        DashoScreens.IncreaseLoadingProgeressAndClose(1);
                                    }
                                    catch (Exception ex)
                                    {
                                        DashoScreens.SetLoadingErrorMessage(ex);
                                    }
                                });

                        }
                    }
                    catch (Exception ex)
                    {
                        DashoScreens.SetLoadingErrorMessage(ex);
                    }

                }
        }

        /// <summary>
        /// Fills the static catalog with thirteen built-in entries whose Index equals their list
        /// position, named from the first instance's localized strings. Every later call returns at
        /// once.
        /// </summary>
        private void addTypes()
        {
            if (DashoTypes.Count > 0) return;
            DashoTypes.Add(new DashoTypePojo(DashoBoardType.TYPE_INDEX
                ,Context.Resources.GetString(Resource.String.empty)
                , null
                , false));
            DashoTypes.Add(new DashoTypePojo(DashoEmptyType.TYPE_INDEX
                , Context.Resources.GetString(Resource.String.menu)
                , null
                , false));
            DashoTypes.Add(new DashoTypePojo(DashoLabel.TYPE_INDEX
                , Context.Resources.GetString(Resource.String.screen)
                , null
                , false));
            DashoTypes.Add(new DashoTypePojo(DashoSwitch.TYPE_INDEX
                , Context.Resources.GetString(Resource.String.go_to)
                , null
                , false));
            DashoTypes.Add(new DashoTypePojo(DashoImage.TYPE_INDEX
                , Context.Resources.GetString(Resource.String.image)
                , null
                , false));
            DashoTypes.Add(new DashoTypePojo(SettingsButton.TYPE_INDEX
                , Context.Resources.GetString(Resource.String.switches)
                , null
                , false));
            DashoTypes.Add(new DashoTypePojo(LauncherButton.TYPE_INDEX
                , Context.Resources.GetString(Resource.String.label)
                , null
                , false));

            DashoTypes.Add(new DashoTypePojo(CircularGauge.TYPE_INDEX
                , Context.Resources.GetString(Resource.String.calendar)
                , null
                , false));
            DashoTypes.Add(new DashoTypePojo(LinearGauge.TYPE_INDEX
                , Context.Resources.GetString(Resource.String.jet_scan)
                , null
                , false));
            DashoTypes.Add(new DashoTypePojo(AnalogClock.TYPE_INDEX
              , Context.Resources.GetString(Resource.String.assets)
              , null
              , false));
            DashoTypes.Add(new DashoTypePojo(DiagnosisButton.TYPE_INDEX
              , Context.Resources.GetString(Resource.String.gps)
              , null
              , false));
            DashoTypes.Add(new DashoTypePojo(StateImage.TYPE_INDEX
                , Context.Resources.GetString(Resource.String.alarm_clock)
                , null
                , false));
            DashoTypes.Add(new DashoTypePojo(StateImageButton.TYPE_INDEX
                , Context.Resources.GetString(Resource.String.engine_map)
                , null
                , false));

        }

        /// <summary>
        /// When the parent is a DashoBase, this element is also registered in the parent's Items,
        /// which serialisation and edit-mode recursion rely on.
        /// </summary>
        public override void AddToParent(ViewGroup parent)
        {
           
            base.AddToParent(parent);
            if (parent != null && parent is DashoBase)
            {
                ((DashoBase)parent).Items.Add(this);
            }

        }

        /// <summary>
        /// The type cleans up first, while the element is still in the tree. The element then
        /// leaves the parent's Items before the view itself is removed.
        /// </summary>
        public override void RemoveFromParent(bool delete)
        {
            if (DashoType != null)
                DashoType.Clean(delete);
            if (Parent != null && Parent is DashoBase)
            {
                ((DashoBase)Parent).Items.Remove(this);
            }
            base.RemoveFromParent(delete);
        }

        protected override void Init(Context context)
        {
            base.Init(context);
            
        }

        /// <summary>
        /// Chooses buttons from the smaller fitting band of width and height, measured in pixels.
        /// With a 100 px button size: a 250×400 element is in the middle band and gets only scaling
        /// (if allowed). A 300×400 element gets every button its type allows. An element under 100
        /// px in either dimension gets none. The argument is not read.
        /// </summary>
        private void ShowHideControlButtons(Length n)
        {        
            if (EditMode)
            {
                if (W.Get("p") < convertDpToPixel(ButtonSizeDp)
                    || H.Get("p") < convertDpToPixel(ButtonSizeDp))
                {
                    Rotatable = false;
                    Deletable = false;
                    Scalable = false;
                    Flippable = false;
                    CanShowSettings = false;
                }
                else if (W.Get("p") < convertDpToPixel(ButtonSizeDp)*3
                 || H.Get("p") < convertDpToPixel(ButtonSizeDp)*3) {
                    Rotatable = false;
                    Deletable = false;
                    Scalable = DashoType.AllowResize;
                    Flippable = false;
                    CanShowSettings = false;
                }
                else
                {
                    Rotatable = DashoType.AllowRotate;
                    Deletable = DashoType.AllowDelete;
                    Scalable = DashoType.AllowResize;
                    Flippable = DashoType.AllowFlip;
                    CanShowSettings = true;
                }
            }
        }

        /// <summary>
        /// When a touch starts, the buttons of every item held by the DashoBase two levels above
        /// the sender are switched off. This covers the touched item and its siblings while in edit
        /// mode.
        /// </summary>
        private void DashoBase_OnDown(object item, View.TouchEventArgs e)
        {          
            if (((View)item).Parent is DashoBase)
            {
                DashoBase p = (((View)item).Parent as DashoBase);
                if (p.Parent is DashoBase)
                {
                    DashoBase pp = (p.Parent as DashoBase);

                    if (EditMode&&pp.Items.Count>0)
                    {
                        foreach (var c in pp.Items)
                        {
                            c.Scalable = false;
                            c.Rotatable = false;
                            c.Flippable = false;
                            c.Deletable = false;
                            c.CanShowSettings = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// When the touch ends, this element's buttons are restored from the allowances of the
        /// sender's DashoBase parent. ShowHideControlButtons then narrows them again by size.
        /// </summary>
        private void DashoBase_OnUp(object item, View.TouchEventArgs e)
        {
            if (((View)item).Parent is DashoBase)
            {
                DashoBase p = (((View)item).Parent as DashoBase);
                if (p.Parent is DashoBase)
                {
                    if (EditMode)
                    {
                        if (p.DashoType.AllowResize)
                            Scalable = true;
                        if (p.DashoType.AllowRotate)
                            Rotatable = true;
                        if (p.DashoType.AllowFlip)
                            Flippable = true;
                        if (p.DashoType.AllowDelete)
                            Deletable = true;
                        p.CanShowSettings = true;
                        ShowHideControlButtons(null);
                    }
                }
            }
        }
        private void DashoBase_ShowSettings()
        {
            initSettings();
        }

        /// <summary>
        /// Rebuilds the type object when the index or custom GUID changes. It detaches the
        /// permissions handler from the old type after cleaning it, creates the new type through
        /// the factory and attaches the handler again. It then sets the button margin, applies any
        /// saved defaults and repaints both layers.
        /// </summary>
        private void setType(int dashoTypeIndex)
        {
            if (dashoTypeIndex == selectedDashoType && SelectedCustomTypeGUID == CustomType.GUID)
                return;
            selectedDashoType = dashoTypeIndex;
            SelectedCustomTypeGUID = CustomType.GUID;
            if (DashoType != null)
            {
                DashoType.Clean(false);
                DashoType.OnPermissionsChanged -= DashoType_OnPermissionsChanged;
            }
            // Looked up before the new type is built, so a default stored through saveAsDefault
            // for this exact entry can be applied below.
            var selectedType = DashoTypes.FirstOrDefault(a => a.Index == dashoTypeIndex &&
                a.GUID == CustomType.GUID);
            DashoType = DashoTypeFactory.Create(dashoTypeIndex, Context, this, DashoType);
            DashoType.OnPermissionsChanged += DashoType_OnPermissionsChanged;
            // Containers (index zero or below) get no control margin. Other types get half the
            // button size, for example 48 px when ButtonSizeDp converts to 96 px.
            if (dashoTypeIndex <= 0) setControlsMargin(0);
            else
            {
                ControlsMargin = convertDpToPixel(ButtonSizeDp) / 2;
                setControlsMargin(0);
            }

            // Defaults stored by saveAsDefault are copied into the fresh type's properties and
            // then applied.
            if (selectedType != null && selectedType.XmlEle != null)
            {
                foreach (var c in DashoType.Props)
                    c.SetXmlAttrToValue(selectedType.XmlEle);
                DashoType.AfterSettingsSave();
            }

            RedrawBack();
            RedrawFront();
        }

        /// <summary>
        /// Refreshes the button allowances when the type changes its permissions. Outside edit mode
        /// the buttons stay off, as StopEdit left them.
        /// </summary>
        private void DashoType_OnPermissionsChanged()
        {
            if (EditMode)
            {
                Rotatable = DashoType.AllowRotate;
                Deletable = DashoType.AllowDelete;
                Scalable = DashoType.AllowResize;
                Flippable = DashoType.AllowFlip;
                Draggable = DashoType.AllowDrag;
            }
        }
        /// <summary>
        /// Listens for long presses on the main layout when it exists, otherwise on the view
        /// itself.
        /// </summary>
        private void attachLongClickEvent()
        {
            if (getMain() != null)
                getMain().LongClick += OnLongClick;
            else
                this.LongClick += OnLongClick;
        }
        public FrameLayout GetMain()
        {
            return getMain();
        }
        /// <summary>
        /// If reading Tag throws, including when mainLayout is still null, the layout and all three
        /// draw areas are created again.
        /// </summary>
        protected override FrameLayout getMain()
        {
            try { _ = mainLayout.Tag; }
            catch (Exception) { mainLayout = null; }
            if (mainLayout is null)
            {
                mainLayout = new FrameLayout(Context);

                BorderView = new DrawArea(Context, drawFront);
                BackView = new DrawArea(Context, drawBack);
                FrontView = new DrawArea(Context, drawFront);

                // Children added later draw on top, so FrontView covers BackView, which covers
                // BorderView.
                mainLayout.AddView(BorderView);
                mainLayout.AddView(BackView);
                mainLayout.AddView(FrontView);
            }
            

            return mainLayout;
        }
        protected virtual void drawFront(Canvas canvas,DrawArea drawArea)
        {         
            DashoType.DrawFront(canvas,drawArea);
        }

        protected virtual void drawBack(Canvas canvas, DrawArea drawArea)
        {
            DashoType.DrawBack(canvas,drawArea);
        }
        /// <summary>
        /// Invalidating schedules a redraw, which calls into DashoType through the draw delegates.
        /// </summary>
        public void RedrawFront()
        {
            FrontView.Invalidate();
        }
        public void RedrawBack()
        {
            BackView.Invalidate();
        }

        /// <summary>
        /// GUID of the custom type the current DashoType was built for; setType skips rebuilding
        /// while it matches CustomType.GUID and the index is unchanged.
        /// </summary>
        public string SelectedCustomTypeGUID="";

        /// <summary>
        /// A container called without skipDashoItems passes edit mode to each child with the skip
        /// flag and returns without changing itself. A child container receiving the flag does
        /// enter edit mode. Dragging is enabled only when the type allows it; the other buttons
        /// come from the size and touch handlers.
        /// </summary>
        public virtual void StartEdit(bool skipDashoItems=false)
        {
            if (selectedDashoType <= 0&&!skipDashoItems)
            {
                foreach (var item in Items)
                    item.StartEdit(true);
                return;
            }
            AllowLongPress = false;
            EditMode = true;
            if (getMain() != null) getMain().Alpha = EditModeAlpha;
            if (DashoType.AllowDrag) Draggable = true;

            ShowBorder = true;
            // Raising the parent's flag makes its long-press menu show edit mode as on, so the
            // menu can switch it off.
            if (Parent != null && Parent is DashoBase)
                ((DashoBase)Parent).EditMode = true;
        }
        /// <summary>
        /// Recurses into every child whatever the flag, then turns off every button, the border and
        /// dragging, and restores full opacity.
        /// </summary>
        public virtual void StopEdit(bool skipDashoItems=false)
        {
            foreach(var item in Items)
                item.StopEdit();
            AllowLongPress = true;
            EditMode = false;
            if (getMain() != null) getMain().Alpha = 1.0f;
            Draggable =false;
            Scalable = false;
            Rotatable = false;
            Flippable = false;
            Deletable = false;
            ShowBorder = false;
            CanShowSettings = false;
        }

        protected virtual void popUpCustomButtons(LinearLayout layout) { }

        /// <summary>
        /// Builds the long-press menu: a type spinner (if the type allows changing), an edit-mode
        /// toggle, settings, add item, subclass buttons, save as default and close. Texts and
        /// visibilities registered with AddChangableValue are filled in by OnLongClick.
        /// </summary>
        protected virtual void initPopUp()
        {          
            popUp = new PopUp(this.Context, true);
            var layout = new LinearLayout(this.Context);
            layout.Orientation = Orientation.Vertical;

            if (DashoType != null && DashoType.AllowChangeType)
            {
                
                var typeSpinner = new Spinner(Context);
                typeSpinner.Adapter = new ArrayAdapter<string>(Context,Android.Resource.Layout.SimpleListItem1
                    ,DashoTypes.Select(a=>a.Name).ToList());
                typeSpinner.Prompt = Context.Resources.GetString(Resource.String.dasho_types);
                // CustomType is assigned before SelectedDashoType because setType compares and
                // records its GUID.
                typeSpinner.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs e) =>
                {
                    CustomType = DashoTypes[e.Position];
                    SelectedDashoType = DashoTypes[e.Position].Index;

                };
                // Prefers the entry matching both index and GUID, otherwise the first entry with
                // the same index.
                var selectedType= DashoTypes.FindIndex(a=>a.Index==SelectedDashoType && a.GUID==CustomType.GUID);
                if (selectedType == -1) selectedType=DashoTypes.FindIndex(a => a.Index == SelectedDashoType);



                typeSpinner.SetSelection(selectedType);
                layout.AddView(typeSpinner);
            }

            var editModeBtn = new Button(Context);
            popUp.AddChangableValue("EditMode", editModeBtn, nameof(editModeBtn.Text));
            popUp.AddChangableValue("ShowEditMode", editModeBtn, nameof(editModeBtn.Visibility));
            // The flag is flipped first, then StartEdit or StopEdit sets the full state; a
            // container's StartEdit passes edit mode to its children.
            editModeBtn.Click += (a, b) =>
            {
                popUp.Close();
                EditMode = !EditMode;
                if (EditMode)
                    StartEdit(false);
                else
                    StopEdit(false);

            };
            layout.AddView(editModeBtn);


            var settingsBtn = new Button(Context);
            settingsBtn.Text = Context.Resources.GetString(Resource.String.settings);
            settingsBtn.Click += (a, b) =>
            {
                popUp.Close();
                initSettings();

            };
            layout.AddView(settingsBtn);

            var addItemBtn = new Button(Context);
            addItemBtn.Text = Context.Resources.GetString(Resource.String.add_dasho_item);
            popUp.AddChangableValue("AddItem", addItemBtn, nameof(addItemBtn.Visibility));
            // Adds an empty child at the container's origin. AddToParent also puts it in Items, so
            // it is saved with the layout.
            addItemBtn.Click += (a, b) =>
            {
                DashoBase d = new DashoItem(Context);
                d.AddToParent(this);
                d.X.Set(0);
                d.Y.Set(0);
                d.SelectedDashoType = DashoBoardType.TYPE_INDEX;
                if (EditMode)
                    d.StartEdit();

                popUp.Close();
            };
            layout.AddView(addItemBtn);

            popUpCustomButtons(layout);

            var saveAsDefaultBtn = new Button(Context);
            saveAsDefaultBtn.Text = Context.Resources.GetString(Resource.String.save_as_default);
            saveAsDefaultBtn.Click += (a, b) =>
            {
                saveAsDefault();
                popUp.Close();
            };
            layout.AddView(saveAsDefaultBtn);


            var closeBtn = new Button(Context);
            closeBtn.Text = Context.Resources.GetString(Resource.String.close);
            closeBtn.Click += (a, b) =>
            {
                popUp.Close();
            };

            layout.AddView(closeBtn);
            popUp.SetView(layout);
        }

        /// <summary>
        /// Stores this element's XML on its catalog entry, where setType will apply it to later
        /// elements of that entry. Index -1 stores the element without children; otherwise children
        /// are included. Position attributes are dropped so defaults carry no placement.
        /// </summary>
        private void saveAsDefault()
        {
            var doc = new XmlDocument();
            XmlElement ele;
            if (SelectedDashoType == DashoScreenType.TYPE_INDEX)
                ele = GetXmlElement(doc, CustomType.GUID, false);
            else
                ele=GetXmlElement(doc, CustomType.GUID, true);
            if (ele.HasAttribute("PositionX"))
                ele.RemoveAttribute("PositionX");
            if(ele.HasAttribute("PositionY"))
                ele.RemoveAttribute("PositionY");
            CustomType.XmlEle = ele;

            popUp.Close();
            Toast.MakeText(Context
                , Context.Resources.GetString(Resource.String.dasho_item_as_default_saved) + CustomType.Name
                , ToastLength.Short).Show();
        }

        protected virtual void initSettings()
        {
            settingsPopUp=new DashoItemSettingsPopUp(Context,DashoType);
        }

        protected virtual void popUpCustomButtonsBeforeOpen(PopUp popUp)
        { }
        /// <summary>
        /// Marking the event handled stops it from also counting as a click. A container not in
        /// edit mode adopts edit mode if any child is editing, so the menu offers to switch it off.
        /// </summary>
        protected virtual void OnLongClick(object sender, View.LongClickEventArgs e)
        {
            e.Handled = true;
            if (selectedDashoType <= 0&&!EditMode)
            {                
                foreach (var item in Items)
                {
                    if (item.EditMode)
                    {
                        EditMode = true;
                        break;
                    }
                }
            }           
            initPopUp();
            popUp.SetChangableValue("EditMode"
                , (EditMode) ?
                    Context.Resources.GetString(Resource.String.edit_mode_on)
                    : Context.Resources.GetString(Resource.String.edit_mode_off));

            // Add item appears only on containers whose type allows adding. The edit-mode button
            // is hidden on containers with no children.
            popUp.SetChangableValue("AddItem", ((selectedDashoType <= 0&&DashoType.AllowAdd)? ViewStates.Visible : ViewStates.Gone));
            popUp.SetChangableValue("ShowEditMode", ((selectedDashoType <= 0 && Items.Count<=0) ? ViewStates.Gone : ViewStates.Visible));
            popUpCustomButtonsBeforeOpen(popUp);
            popUp.Open();
        }

        /// <summary>
        /// Removes this view and re-adds it at child index 2 of its parent, so siblings at later
        /// indices draw over it.
        /// </summary>
        public void SendViewToBack()
        {
            if (Parent != null)
            {
                var p=Parent as ViewGroup;
                p.RemoveView(this);
                p.AddView(this,2);
            }
        }
    }
}
