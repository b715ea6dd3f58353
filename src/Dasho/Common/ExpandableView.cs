/*
 * A titled section of the settings pop-up: a header line that shows or hides ContentView when
 * tapped. DashoPropsGroup puts its editors into ContentView.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Dasho.UIControlsWrappers;

namespace Dasho.Common
{
    class ExpandableView : LinearLayout
    {
        TextView header;
        string title;
        /// <summary>
        /// Only the Expanded setter writes it, so the content's visibility and the header arrow
        /// always match.
        /// </summary>
        bool expanded;

        public DashoLinearLayout ContentView { get; private set; }

        bool Expanded
        {
            get { return expanded; }
            set
            {
                expanded = value;
                ContentView.Visibility = expanded ? ViewStates.Visible : ViewStates.Gone;
                // The title is prefixed with ▼ when the section is open and ► when it is closed.
                header.Text = (expanded ? "▼ " : "► ") + title;
            }
        }

        public ExpandableView(Context context, string title, bool expanded = false) : base(context)
        {
            this.title = title;
            Orientation = Orientation.Vertical;
            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            // Converts dp to pixels: DensityDpi over 160 is the scale, e.g. 320 dpi gives 2,
            // making an 8 dp padding 16 px.
            float density = (int)Resources.DisplayMetrics.DensityDpi / 160f;
            int p = (int)(8 * density);
            header = new TextView(context);
            header.TextSize = DashoMainSettings.SettingsLabelFontSize;
            header.SetTextColor(Color.White);
            header.SetBackgroundColor(Color.Argb(255, 60, 60, 60));
            header.SetPadding(p, p, p, p);
            header.Click += (sender, e) => Expanded = !Expanded;
            AddView(header);

            ContentView = new DashoLinearLayout(context);
            ContentView.Orientation = Orientation.Vertical;
            // Left padding only, to indent the editors under the header.
            ContentView.SetPadding(p, 0, 0, 0);
            ContentView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // ContentView is a wrapper; the view put into this layout is its Control.
            AddView(ContentView.Control);

            // Set through the property, now that the header and ContentView exist, to apply the
            // first visibility and arrow.
            Expanded = expanded;
        }

        /// <summary>
        /// Takes the section out of the pop-up; its editors must already have been released.
        /// </summary>
        public void Clean()
        {
            // Empties the section, then detaches it only if it still has a ViewGroup parent.
            ContentView.RemoveAllViews();
            if (Parent is ViewGroup parent)
                parent.RemoveView(this);
        }
    }
}
