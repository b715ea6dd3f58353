using Android.Content;
using Android.Util;
using Android.Views;

namespace Dasho.DashoItemTypes
{
    class DashoTypeFactory
    {
        public static bool AddProps;

        public static DashoTypeBase Create(int dashTypeIndex, Context context, DashoBase dashoItem, DashoTypeBase oldType)
        {
            DashoTypeBase ret = null;

            switch (dashTypeIndex)
            {
                case DashoScreenType.TYPE_INDEX:
                    ret = new DashoScreenType(context, dashoItem, oldType);
                    break;
                case 0:
                    ret = new DashoBoardType(context, dashoItem, oldType);
                    break;
                case 1:
                    ret = new DashoEmptyType(context, dashoItem, oldType);
                    break;
                case 2:
                    ret = new DashoLabel(context, dashoItem, oldType);
                    break;
                case 3:
                    ret = new DashoSwitch(context, dashoItem, oldType);
                    break;
                case 4:
                    ret = new DashoImage(context, dashoItem, oldType);
                    break;
                case 5:
                    ret = new SettingsButton(context, dashoItem, oldType);
                    break;
                case 6:
                    ret = new LauncherButton(context, dashoItem, oldType);
                    break;
                case 7:
                    ret = new CircularGauge(context, dashoItem, oldType);
                    break;
                case 8:
                    ret = new LinearGauge(context, dashoItem, oldType);
                    break;
                case 9:
                    ret = new AnalogClock(context, dashoItem, oldType);
                    break;
                case 10:
                    ret = new DiagnosisButton(context, dashoItem, oldType);
                    break;
                case 11:
                    ret = new StateImage(context, dashoItem, oldType);
                    break;
                case 12:
                    ret = new StateImageButton(context, dashoItem, oldType);
                    break;
                default:
                    ret = null;
                    break;
            }

            if (AddProps)
                ret.AddProps();

            return ret;
        }
    }
}
