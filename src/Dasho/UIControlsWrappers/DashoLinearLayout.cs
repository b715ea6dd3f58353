/*
 * Wraps an Android LinearLayout as a DashoUIControl and passes child management through to it. The
 * DashoUIControl overloads add or remove the wrapped control's inner view, not the wrapper itself.
 * The first instance's padding is stored statically, and Clear restores it and sets horizontal
 * orientation.
 */
using Android.Content;
using Android.Widget;

namespace Dasho.UIControlsWrappers
{
    class DashoLinearLayout : DashoUIControl
    {
        public LinearLayout LinearLayout { get; set; }

        public static bool DefaultValuesSet { get; set; }
        public static int PaddingLeft { get; set; }
        public static int PaddingRight { get; set; }
        public static int PaddingTop { get; set; }
        public static int PaddingBottom { get; set; }

        public DashoLinearLayout(Context context)
        {
            LinearLayout = new LinearLayout(context);
            Control = LinearLayout;

            if (!DefaultValuesSet)
            {
                DefaultValuesSet = true;
                PaddingLeft = Control.PaddingLeft;
                PaddingRight = Control.PaddingRight;
                PaddingTop = Control.PaddingTop;
                PaddingBottom = Control.PaddingBottom;
            }
        }

        public int ChildCount
        {
            get { return LinearLayout.ChildCount; }
        }

        public Orientation Orientation
        {
            get { return LinearLayout.Orientation; }
            set { LinearLayout.Orientation = value; }
        }

        public override void Clear()
        {
            base.Clear();

            SetPadding(PaddingLeft, PaddingTop, PaddingRight, PaddingBottom);
            // Clear leaves existing children in place; call RemoveAllViews separately to empty the
            // layout.
            Orientation = Orientation.Horizontal;
        }

        public void AddView(Android.Views.View view)
        {
            LinearLayout.AddView(view);
        }
        public void AddView(DashoUIControl view)
        {
            // Adds the wrapped control's Android view, which can be in only one parent at a time.
            LinearLayout.AddView(view.Control);
        }

        /// <summary>
        /// Returns the Android view, not a wrapper; the platform returns null when the index is out
        /// of range.
        /// </summary>
        public Android.Views.View GetChildAt(int index)
        {
            return LinearLayout.GetChildAt(index);
        }

        public void RemoveView(Android.Views.View view)
        {
            LinearLayout.RemoveView(view);
        }
        public void RemoveView(DashoUIControl view)
        {
            LinearLayout.RemoveView(view.Control);
        }

        public void RemoveAllViews()
        {
            LinearLayout.RemoveAllViews();
        }
    }
}
