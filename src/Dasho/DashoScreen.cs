/*
 * Acts as the root canvas that dashboard items are placed on, taking its settings from a shared
 * static screen type. Its size starts at the display's pixel dimensions and is re-synced on each
 * layout pass; when it changes, every child item recomputes and redraws. The pop-up menu offers
 * adding, saving, clearing and reloading screens plus an optional delete. Adding, saving and
 * deleting are only raised as events for the owner to handle, while clearing and reloading act
 * directly.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Dasho;
using Dasho.DashoItemTypes;
using System;
using System.Text;

namespace Dasho
{
    class DashoScreen : DashoBase
    {
        /// <summary>
        /// Read by each constructor, so a value assigned later does not reach screens that already
        /// exist.
        /// </summary>
        public static DashoItemTypes.DashoTypePojo ScreenTypePojo { get; set; }


        public event Action<DashoScreen> AddScreen;
        public event Action<DashoScreen> Save;
        public event Action<DashoScreen, bool> DeleteScreen;

        bool canDelete = true;

        public DashoScreen(Context context, bool canDelete = true) : base(context, DashoScreenType.TYPE_INDEX)
        {
            this.canDelete = canDelete;
            // Width and height listeners are dropped before the size is seeded from the display
            // metrics, so that seeding does not notify them.
            W.RemoveOnChangeListeners();
            H.RemoveOnChangeListeners();

            CustomType = ScreenTypePojo;

            W.SetFromPixel(Resources.DisplayMetrics.WidthPixels);
            H.SetFromPixel(Resources.DisplayMetrics.HeightPixels);
        }

        /// <summary>
        /// Reapplies every prop from the screen type's stored element, with no props skipped; does
        /// nothing when no type or element is set.
        /// </summary>
        public void LoadDefaultScreenSettings()
        {
            if (CustomType != null && CustomType.XmlEle != null)
            {
                foreach (var prop in DashoType.Props)
                {
                    prop.SetXmlAttrToValue(CustomType.XmlEle);
                }
                DashoType.AfterSettingsSave();
            }
        }



        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);

            // Computed before either size is updated; right and bottom are compared as the
            // screen's pixel width and height. For example, a stored width of 1080 and a right
            // edge of 1920 marks the screen as resized and sets W to 1920.
            bool resized = W.Get("p", true) != right || H.Get("p", true) != bottom;
            if (W.Get("p", true) != right)
            {
                // A zero or negative edge falls back to the display width.
                if (right > 0)
                {
                    W.SetFromPixel(right);
                }


                else
                {
                    W.SetFromPixel(Resources.DisplayMetrics.WidthPixels);
                }
            }
            if (H.Get("p", true) != bottom)
            {
                if (bottom > 0)
                {
                    H.SetFromPixel(bottom);
                }
                else
                {
                    H.SetFromPixel(Resources.DisplayMetrics.HeightPixels);
                }
            }
            if (resized)
            {
                // Each item reruns its settings step so it can recompute against the new size,
                // then redraws its front and invalidates its border.
                foreach (var item in Items)
                {
                    item.DashoType.AfterSettingsSave();
                    item.RedrawFront();
                    item.BorderView.Invalidate();
                }
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }



        protected override void popUpCustomButtons(LinearLayout layout)
        {


            Button addNewBtn = new Button(Context);
            addNewBtn.Text = Context.Resources.GetString(Resource.String.DashoScreen_addNew);


            addNewBtn.Click += (a, b) =>
            {
                AddScreen?.Invoke(this);
                popUp.Close();
            };

            layout.AddView(addNewBtn);




            Button saveBtn = new Button(Context);
            saveBtn.Text = Context.Resources.GetString(Resource.String.DashoScreen_save);


            saveBtn.Click += (a, b) =>
            {
                Save?.Invoke(this);
                popUp.Close();
            };

            layout.AddView(saveBtn);




            Button removeAllBtn = new Button(Context);
            removeAllBtn.Text = Context.Resources.GetString(Resource.String.DashoScreen_removeAll);
            removeAllBtn.Click += async (a, b) =>
            {
               if ( await DisplayCustomDialog(Context.Resources.GetString(Resource.String.PopUp_DashoScreen_removeAllScreensTitle),
                        Context.Resources.GetString(Resource.String.PopUp_DashoScreen_removeAllScreensBody),
                        Context.Resources.GetString(Resource.String.TuneComare_mapDialog_Yes),
                        Context.Resources.GetString(Resource.String.TuneComare_mapDialog_No)))
                {
                    // Always takes index 0 and stops when Items is empty, so it relies on
                    // RemoveFromParent taking the item out of Items.
                    while (Items.Count > 0)
                    {
                        Items[0].RemoveFromParent(true);
                    }
                }
                popUp.Close();
            };

            layout.AddView(removeAllBtn);


            Button loadDefault = new Button(Context);
            loadDefault.Text = Context.Resources.GetString(Resource.String.dashoType_ButtonLoadDefault);
            loadDefault.Click += async (a, b) =>
            {
                if (await DisplayCustomDialog(Context.Resources.GetString(Resource.String.PopUp_DashoScreen_loadDefault),
                       Context.Resources.GetString(Resource.String.PopUp_DashoScreen_loadDefaultBody),
                       Context.Resources.GetString(Resource.String.TuneComare_mapDialog_Yes),
                       Context.Resources.GetString(Resource.String.TuneComare_mapDialog_No)))
                {
                    // Reads the saved screen XML from the private "MDashScreens" preferences,
                    // using an empty string when none is stored, and hands it to the main screens
                    // manager to replace all screens.
                    var savedScreens = DashoActivity.act.GetSharedPreferences("MDashScreens", FileCreationMode.Private).GetString("Screens", "");

                    await DashoScreens.Main.RemoaveAllAndLoadXml(savedScreens);
                }
                popUp.Close();
            };

            layout.AddView(loadDefault);






            // Screens created with canDelete false get no remove button.
            if (canDelete)
            {
                Button removieBtn = new Button(Context);
                removieBtn.Text = Context.Resources.GetString(Resource.String.DashoScreen_remove);
                removieBtn.Click += (a, b) =>
                {
                    DeleteScreen?.Invoke(this, true);
                    popUp.Close();
                };


                layout.AddView(removieBtn);
            }



        }

    }
}
