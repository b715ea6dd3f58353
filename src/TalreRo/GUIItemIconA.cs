/*
 * Holds the same settings as GUIItemIcon (icon names, threshold, condition, colors, hide flags),
 * plus the item index and grid position and size, as plain settable properties with no behavior of
 * their own.
 */
using Android.Graphics;

namespace TalreRo
{
    [global::Android.Runtime.Preserve(AllMembers = true)]
    public class GUIItemIconA
    {
        public string PassiveIconName { get; set; }
        public string ActiveIconName { get; set; }
        public double Threshold  { get; set; }
        public string Condition { get; set; }
        public int ItemIndex { get; set; }
        public Color ActiveColor { get; set; }
        public Color PassiveColor { get; set; }
        public GridPos GridPos { get; set; }
        public GridSize GridSize { get; set; }

        public bool HideBackground { get; set; }

        public bool HideBorder { get; set; }
    }
}
