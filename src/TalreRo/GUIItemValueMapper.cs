/*
 * Shows the current reading of one sensor channel as a text label, chosen from a list of
 * value-to-text pairs, and builds a two-column editor for ten such pairs. Values is the shared
 * state: Draw searches it on every frame, ShowEditor seeds it and binds one pair of Input fields
 * per entry into Editors, and Save writes the Input contents back by position. Save only has an
 * effect after ShowEditor has filled Editors for the current Values list.
 */
using Android.Graphics;
using Android.Views;
using TalreRo.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalreRo
{
    public class GUIItemValueMapper : GUIItemSingleValue
    {
        /// <summary>
        /// Rebuilt by each ShowEditor call. Entry i edits Values[i], so the two lists must keep the
        /// same order.
        /// </summary>
        List<EditorMap> Editors = new List<EditorMap>();
        /// <summary>
        /// Pairs are searched front to back, so when two pairs share a value, the earlier one wins.
        /// </summary>
        public List<ValueTextMap> Values { get; set; } = new List<ValueTextMap>();

        public GUIItemValueMapper() : base()
        {
        }

        /// <summary>
        /// Recomputes the label on every frame. The current reading is compared with each stored
        /// Value, and the first equal entry supplies the text. A reading with no matching pair
        /// shows "Unknown".
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            InitRect();

            var value = rtDataHandler[ItemIndex].GetValue(CustomUnit);

            var match = Values.FirstOrDefault(x => x.Value == value);
            ValueStr = match != null ? match.Text : "Unknown";

            NameStr = rtDataHandler[ItemIndex].ShortName;
            DetermineTextSize();
            DrawCurrentText(canvas);
        }

        /// <summary>
        /// Adds the parts that do not change with the reading (background, border and name) to the
        /// static layer. Draw then renders only the value text.
        /// </summary>
        public override void SetStaticDrawing(List<TalreRo.DrawableObject> StaticLayer)
        {
            InitRect();
            DrawBackgroundAndBorder(StaticLayer);
            DrawName(StaticLayer);
        }

        /// <summary>
        /// A null Value marks an empty row. Save stores null when the value field is left blank.
        /// </summary>
        public class ValueTextMap
        {
            public ValueTextMap(int? Value, string Text)
            {
                this.Text = Text;
                this.Value = Value;
            }

            public string Text { get; set; }
            public int? Value { get; set; }
        }

        /// <summary>
        /// Pairs the two Input widgets of one editor row. Save reads their Textvalue to refill the
        /// ValueTextMap at the same position.
        /// </summary>
        public class EditorMap
        {
            public EditorMap(Input Value, Input Text)
            {
                this.Text = Text;
                this.Value = Value;
            }

            public Input Text { get; set; }
            public Input Value { get; set; }
        }

        internal void ShowEditor(Android.Widget.LinearLayout layout, MainView mainView)
        {
            Editors = new List<EditorMap>();
            // A fresh item gets ten blank pairs so that every editor row has an entry. The loops
            // below read Values[0] through Values[9], so the list needs at least ten entries.
            if (Values.Count < 10)
            {
                for (int i = Values.Count; i < 10; i++)
                {
                    Values.Add(new ValueTextMap(null, ""));
                }
            }

            // Both columns use width 0 with weight 10, which splits the free width equally between
            // them.
            var leftColumn = new Android.Widget.LinearLayout(mainView.act)
            {
                LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 10)
                {
                },
                Orientation = Android.Widget.Orientation.Vertical,

            };
            // A 2-pixel gray vertical line with 10 pixels of margin on each side separates the
            // columns.
            var divider = new Android.Views.View(mainView.act)
            {
                LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(2, ViewGroup.LayoutParams.MatchParent)
                {
                    LeftMargin = 10,
                    RightMargin = 10
                },


            };
            divider.SetBackgroundColor(Color.Gray);
            var rightColumn = new Android.Widget.LinearLayout(mainView.act)
            {
                LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 10)
                {
                },
                Orientation = Android.Widget.Orientation.Vertical,
            };

            // index carries on from the first loop into the second. The left column edits entries
            // 0 to 4 and the right column edits entries 5 to 9.
            int index = 0;
            for (int i = 0; i < 5; i++)
            {
                var row = new Android.Widget.LinearLayout(mainView.act)
                {
                    LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),

                    Orientation = Android.Widget.Orientation.Horizontal
                };
                row.SetGravity(Android.Views.GravityFlags.CenterVertical | Android.Views.GravityFlags.FillHorizontal);
                var valueLabel = new Android.Widget.TextView(mainView.act)
                {
                    Text = "Value: ",
                    TextSize = 16,
                    Gravity = Android.Views.GravityFlags.Center,
                };
                row.AddView(valueLabel);

                var iValue = new Input(mainView, true, Values[index].Value, "", null);
                // Weights 1 and 3 give the text field three times as much of the leftover row
                // width as the value field.
                iValue.Layout.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1);
                row.AddView(iValue.Layout);

                var equalsLabel = new Android.Widget.TextView(mainView.act)
                {
                    Text = " = ",
                    TextSize = 16,
                    Gravity = Android.Views.GravityFlags.Center,
                };
                row.AddView(equalsLabel);

                var iText = new Input(mainView, false, Values[index].Text, "Output value", null);
                iText.Layout.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 3);
                row.AddView(iText.Layout);
                // Editors is filled in the same order as index, which keeps Editors[i] paired with
                // Values[i] for Save.
                Editors.Add(new EditorMap(iValue, iText));

                leftColumn.AddView(row);
                index++;
            }
            for (int i = 0; i < 5; i++)
            {
                var row = new Android.Widget.LinearLayout(mainView.act)
                {
                    LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
                    Orientation = Android.Widget.Orientation.Horizontal
                };
                row.SetGravity(Android.Views.GravityFlags.CenterVertical | Android.Views.GravityFlags.FillHorizontal);
                var valueLabel = new Android.Widget.TextView(mainView.act)
                {
                    Text = "Value: ",
                    TextSize = 16,
                    Gravity = Android.Views.GravityFlags.Center,
                };
                row.AddView(valueLabel);

                var iValue = new Input(mainView, true, Values[index].Value, "", null);
                iValue.Layout.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1);
                row.AddView(iValue.Layout);

                var equalsLabel = new Android.Widget.TextView(mainView.act)
                {
                    Text = " = ",
                    TextSize = 16,
                    Gravity = Android.Views.GravityFlags.Center,
                };
                row.AddView(equalsLabel);

                var iText = new Input(mainView, false, Values[index].Text, "Output value", null);
                iText.Layout.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 3);
                row.AddView(iText.Layout);
                Editors.Add(new EditorMap(iValue, iText));

                rightColumn.AddView(row);
                index++;
            }

            // The panel takes two thirds of the main layout width in landscape and five sixths in
            // portrait. For a 1200-pixel layout, that is 800 pixels in landscape and 1000 in
            // portrait.
            float width = mainView.act.MainLayout.Width / 1.5f;
            if (Activity1.act.Orientation == Android.Content.Res.Orientation.Portrait)
            {
                width = (int)(mainView.act.MainLayout.Width / 1.2f);
            }

            var background = new Android.Widget.LinearLayout(mainView.act)
            {
                LayoutParameters = new Android.Widget.LinearLayout.LayoutParams((int)width, ViewGroup.LayoutParams.WrapContent)
                {
                    TopMargin = 20
                },
                Orientation = Android.Widget.Orientation.Horizontal
            };
            background.AddView(leftColumn);
            background.AddView(divider);
            background.AddView(rightColumn);
            layout.AddView(background);
        }

        /// <summary>
        /// Copies each editor row back into the Values entry at the same position. An empty value
        /// field stores null; otherwise the field is parsed as an integer, and the text field is
        /// copied.
        /// </summary>
        public void Save()
        {
            for (int i = 0; i < Editors.Count; i++)
            {
                // If the value field does not parse (for example "abc", or a number beyond int
                // range), the exception also skips the text assignment. That row keeps both its
                // old value and old text, while later rows are still saved.
                try
                {
                    if (!string.IsNullOrEmpty(Editors[i].Value.Textvalue))
                    {
                        Values[i].Value = int.Parse(Editors[i].Value.Textvalue);
                    }
                    else
                    {
                        Values[i].Value = null;
                    }
                    Values[i].Text = Editors[i].Text.Textvalue;
                }
                catch (Exception)
                {

                }

            }
        }
    }

    /// <summary>
    /// Holds an item index, a grid position and size, and the same value-text pair list type as
    /// GUIItemValueMapper. It has no drawing or editing behaviour.
    /// </summary>
    public class GUIItemValueMapperA
    {
        public int ItemIndex { get; set; }

        public GridPos GridPos { get; set; }

        public GridSize GridSize { get; set; }

        public List<GUIItemValueMapper.ValueTextMap> Values { get; set; }
    }
}
