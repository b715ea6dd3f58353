/*
 * Provides the behaviour of one dashboard item, built on DashoBase and starting with the empty
 * type. Its pop-up menu gets buttons to delete, reorder, duplicate, save the item's settings as a
 * new reusable type, and reapply the stored settings of its current type. Duplicating and saving
 * both serialize the item through GetXmlElement. A copy is rebuilt from that element, while a new
 * type is kept in the shared DashoTypes list. Before the pop-up opens, the delete button is shown
 * or hidden from the type's AllowDelete flag.
 */
using Android.App;
using Android.Content;

using Android.OS;

using Android.Views;
using Android.Widget;
using Dasho.Common;
using Dasho.DashoItemTypes;
using System;
using System.Linq;
using System.Xml;

namespace Dasho
{
    class DashoItem : DashoBase
    {
        public DashoItem(Context context) : base(context, DashoEmptyType.TYPE_INDEX)
        {
        }


        protected override void popUpCustomButtons(LinearLayout layout)
        {

            Button deleteBtn = new Button(Context);
            deleteBtn.Text = Context.Resources.GetString(Resource.String.DashoItem_delete);
            // Registered under the key "DeleteItem" so popUpCustomButtonsBeforeOpen can switch
            // this button's Visibility each time the pop-up opens.
            popUp.AddChangableValue("DeleteItem", deleteBtn, "Visibility");
            deleteBtn.Click += async (a, b) =>
            {
                // The item is removed only when the user confirms; the pop-up is closed after the
                // dialog whichever answer is given.
                if (await DisplayCustomDialog(Context.Resources.GetString(Resource.String.PopUp_DashoItem_deleteItemTitle),
                        Context.Resources.GetString(Resource.String.PopUp_DashoItem_deleteItemBody),
                        Context.Resources.GetString(Resource.String.TuneComare_mapDialog_Yes),
                        Context.Resources.GetString(Resource.String.TuneComare_mapDialog_No)))
                {
                    RemoveFromParent(true);
                }
                popUp.Close();
            };
            layout.AddView(deleteBtn);


            Button sendToBack = new Button(Context);
            sendToBack.Text = Context.Resources.GetString(Resource.String.DashoItem_sendToBack);
            sendToBack.Click += (a, b) =>
            {
                popUp.Close();
                SendViewToBack();
            };
            layout.AddView(sendToBack);


            Button bringToFront = new Button(Context);
            bringToFront.Text = Context.Resources.GetString(Resource.String.DashoItem_bringToFront);
            bringToFront.Click += (a, b) =>
            {
                popUp.Close();
                BringToFront();
            };
            layout.AddView(bringToFront);

            Button dublicateBtn = new Button(Context);
            dublicateBtn.Text = Context.Resources.GetString(Resource.String.DashoItem_Dublicate);
            dublicateBtn.Click += (a, b) =>
            {
                popUp.Close();
                dublicateItem();
            };
            layout.AddView(dublicateBtn);

            Button createNewTypeFrom = new Button(Context);
            createNewTypeFrom.Text = Context.Resources.GetString(Resource.String.DashoItem_createCustom);
            createNewTypeFrom.Click += (a, b) =>
            {
                popUp.Close();
                addAsNewType();
            };
            layout.AddView(createNewTypeFrom);

            Button overrideDefaultType = new Button(Context);
            overrideDefaultType.Text = Context.Resources.GetString(Resource.String.dashoType_ButtonLoadDefault);
            overrideDefaultType.Click += (a, b) =>
            {
                popUp.Close();
                // Finds the shared type entry whose index matches the selected type and whose GUID
                // matches this item's custom type; with no match, or no stored element, nothing is
                // changed.
                DashoItemTypes.DashoTypePojo currentType = (from l in DashoBase.DashoTypes
                                            where l.Index == this.SelectedDashoType && l.GUID == this.CustomType.GUID
                                            select l).FirstOrDefault();


                if (currentType != null && currentType.XmlEle != null)
                {
                    // Position and size props are kept when they belong to the item itself, so
                    // reloading the type does not move or resize it.
                    String[] skipProps = { "X", "Y", "W", "H" };
                    // Range, count, scale, vehicle parameter and unit props are kept when they
                    // belong to the type object, so those per-item choices stay as they were.
                    String[] skipPropsBase = { "MinValue", "MaxValue", "Count", "SubCount", "Scale", "SelectedVehicleParamater", "UnitIndex" };

                    foreach (var prop in DashoType.Props)
                    {
                        // Each check passes when the name is not in its skip list or the prop
                        // belongs to another object; for example an X prop owned by this item is
                        // skipped, while a prop named X on the type object is applied.
                        if (!skipProps.Contains(prop.PropName) || !ReferenceEquals(prop.Object, this))
                        {
                            if (!skipPropsBase.Contains(prop.PropName) || !ReferenceEquals(prop.Object, DashoType))
                            {
                                prop.SetXmlAttrToValue(currentType.XmlEle);
                            }

                        }
                    }

                    // Called once, after all attributes are written, so the type applies the new
                    // values together.
                    DashoType.AfterSettingsSave();

                }

            };
            layout.AddView(overrideDefaultType);

        }

        /// <summary>
        /// Asks for a name and stores the item's current settings as a new entry in DashoTypes
        /// under a fresh type's GUID; cancel only disposes the builder.
        /// </summary>
        void addAsNewType()
        {

            Android.Views.View view = Android.Views.LayoutInflater.From(Context).Inflate(Resource.Layout.saveNewScreenLayout, null);

            AlertDialog.Builder alertbuilder = new AlertDialog.Builder(Context);
            alertbuilder.SetView(view);
            EditText userdata = view.FindViewById<EditText>(Resource.Id.screenName);

            alertbuilder.SetCancelable(false).SetPositiveButton(Context.Resources.GetString(Resource.String.alert_ok), (a, b) =>
            {
                var userInput = userdata.Text;

                XmlDocument doc = new XmlDocument();

                DashoItemTypes.DashoTypePojo dashoType = new DashoItemTypes.DashoTypePojo(selectedDashoType, userInput, null, true);
                // Serializes this item into an element tagged with the new type's GUID.
                XmlElement newEle = GetXmlElement(doc, dashoType.GUID, true);

                // The screen position is stripped so items later created from this type do not
                // take on this item's placement.
                if (newEle.HasAttribute("PositionX"))
                {
                    newEle.RemoveAttribute("PositionX");
                }

                if (newEle.HasAttribute("PositionY"))
                {
                    newEle.RemoveAttribute("PositionY");
                }

                dashoType.XmlEle = newEle;
                DashoTypes.Add(dashoType);

                Toast.MakeText(Context, Context.Resources.GetString(Resource.String.dashoTyoe_FixedEffectAdded) + userdata.Text, ToastLength.Short).Show();
            }).SetNegativeButton(Context.Resources.GetString(Resource.String.alert_cancel), (a, b) =>
            {

                alertbuilder.Dispose();
            });

            alertbuilder.Create().Show();
        }


        /// <summary>
        /// Creates a sibling item in the same parent and fills it from this item's serialized
        /// element; the copy is configured only if the element names a built-in or custom type.
        /// </summary>
        private void dublicateItem()
        {

            XmlDocument doc = new XmlDocument();
            XmlElement newEle = GetXmlElement(doc, "", true);

            DashoBase copyItem = new DashoItem(this.Context);
            copyItem.AddToParent((ViewGroup)this.Parent);

            bool createCopy = false;

            if (newEle.HasAttribute("DashoType"))
            {
                XmlAttribute typeAttr = newEle.Attributes["DashoType"];

                copyItem.SelectedDashoType = int.Parse(typeAttr.Value);
                createCopy = true;
            }
            if (newEle.HasAttribute("CustomType"))
            {
                XmlAttribute typeAttr = newEle.Attributes["CustomType"];
                // Falls back to this item's own custom type when no registered type has the saved
                // GUID.
                copyItem.CustomType = DashoTypes.Where(a => a.GUID == typeAttr.Value).FirstOrDefault() ?? CustomType;
                copyItem.SelectedCustomTypeGUID = copyItem.CustomType.GUID;
                createCopy = true;
            }

            if (createCopy)
            {
                copyItem.LoadXmlElement(newEle);
                // The copy is moved to position 0,0 instead of lying exactly on top of the
                // original.
                copyItem.X.Set(0);
                copyItem.Y.Set(0);
                copyItem.DashoType.AfterSettingsSave();
            }
        }
        protected override void popUpCustomButtonsBeforeOpen(PopUp popUp)
        {
            base.popUpCustomButtonsBeforeOpen(popUp);
            popUp.SetChangableValue("DeleteItem", DashoType.AllowDelete ? ViewStates.Visible : ViewStates.Gone);
        }
    }
}
