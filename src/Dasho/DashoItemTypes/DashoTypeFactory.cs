/*
 * Maps a numeric type index to a new instance of the matching item type and passes the previous
 * type along, so the new one can take over its permissions, background view, border and rounding.
 * The static AddProps flag decides whether the new instance builds its props at once or leaves
 * that to the caller.
 */
using Android.Content;
using Android.Util;
using Android.Views;

namespace Dasho.DashoItemTypes
{
    class DashoTypeFactory
    {
        /// <summary>
        /// Global flag shared by every call; when false, Create returns a type whose Props list is
        /// still empty.
        /// </summary>
        public static bool AddProps;

        /// <summary>
        /// Each case label is a TYPE_INDEX constant of the class it creates, and DashoScreenType
        /// uses -1. An index with no matching case leaves ret null.
        /// </summary>
        public static DashoTypeBase Create(int dashTypeIndex, Context context, DashoBase dashoItem, DashoTypeBase oldType)
        {
            DashoTypeBase ret = null;

            switch (dashTypeIndex)
            {
                case DashoScreenType.TYPE_INDEX:
                    ret = new DashoScreenType(context, dashoItem, oldType);
                    break;
                case DashoBoardType.TYPE_INDEX:
                    ret = new DashoBoardType(context, dashoItem, oldType);
                    break;
                case DashoEmptyType.TYPE_INDEX:
                    ret = new DashoEmptyType(context, dashoItem, oldType);
                    break;
                case DashoLabel.TYPE_INDEX:
                    ret = new DashoLabel(context, dashoItem, oldType);
                    break;
                case DashoSwitch.TYPE_INDEX:
                    ret = new DashoSwitch(context, dashoItem, oldType);
                    break;
                case DashoImage.TYPE_INDEX:
                    ret = new DashoImage(context, dashoItem, oldType);
                    break;
                case SettingsButton.TYPE_INDEX:
                    ret = new SettingsButton(context, dashoItem, oldType);
                    break;
                case LauncherButton.TYPE_INDEX:
                    ret = new LauncherButton(context, dashoItem, oldType);
                    break;
                case CircularGauge.TYPE_INDEX:
                    ret = new CircularGauge(context, dashoItem, oldType);
                    break;
                case LinearGauge.TYPE_INDEX:
                    ret = new LinearGauge(context, dashoItem, oldType);
                    break;
                case AnalogClock.TYPE_INDEX:
                    ret = new AnalogClock(context, dashoItem, oldType);
                    break;
                case DiagnosisButton.TYPE_INDEX:
                    ret = new DiagnosisButton(context, dashoItem, oldType);
                    break;
                case StateImage.TYPE_INDEX:
                    ret = new StateImage(context, dashoItem, oldType);
                    break;
                case StateImageButton.TYPE_INDEX:
                    ret = new StateImageButton(context, dashoItem, oldType);
                    break;
                default:
                    ret = null;
                    break;
            }

            // Props are built only after the constructor has finished, so BackBG and the lengths,
            // cloned or new, already exist when addProps binds editors to them.
            if (AddProps)
                ret.AddProps();

            return ret;
        }
    }
}
