/*
 * Shows a button with the diagnosis icon, sized 50d by 50d on a transparent background with no
 * border; a click runs the base click handling, then loads the diagnosis pop-up's content and
 * opens it.
 */
using Android.Content;
using Dasho.Common;
using Dasho.DashoItemTypes;
using Dasho.DashoPropEditors;
using TalreRo;

namespace Dasho.DashoItemTypes
{
    class DiagnosisButton : ClickableDashoType
    {
        public const int TYPE_INDEX = 10;

        public DiagnosisButton(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
        {
            BackBG.SetImage(Resource.Drawable.diag48);
            DashoItem.W.Set("50d");
            DashoItem.H.Set("50d");
            BorderWidth.Set("0d");
            BackBG.BackgroundColor = Android.Graphics.Color.Transparent;
        }

        protected override void handleClick()
        {
            base.handleClick();
            DashoActivity.DiagnosisPopUp.LoadContent();
            DashoActivity.DiagnosisPopUp.Open();
        }

    }
}
