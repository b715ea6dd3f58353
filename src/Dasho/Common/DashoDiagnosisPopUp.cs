/*
 * A popup that lists the current error codes in a scrollable vertical layout. It adds one line per
 * code from the activity's code handler, then an OK button that closes the popup. Codes in the
 * warning-system range show the matching channel's warning text when one is set. SetView builds
 * the content, and LoadContent can be called again later to refresh it in place.
 */
using Android.Content;
using Android.Widget;
using System;
using Android.Views;
using Java.Util;
using TalreRo;

namespace Dasho.Common
{
    class DashoDiagnosisPopUp : PopUp
    {
        LinearLayout layout;

        public DashoDiagnosisPopUp(Context context, bool closeIfRotate = false) : base(context, closeIfRotate)
        {

        }

        public void LoadContent()
        {
            // There is nothing to fill until createDiagnosisPopup has created the layout.
            if (layout == null)
                return;

            // Clearing first lets repeated calls refresh the list without duplicating lines.
            layout.RemoveAllViews();

            if (DashoActivity.act.CelHandler.CelCodeCount == 0)
            {
                addItemTextToLayout(ref layout, "No error codes");
            }
            else
            {
                for (int i = 0; i < DashoActivity.act.CelHandler.CelCodeCount; i++)
                {
                    string text = DashoActivity.act.CelHandler.GetDescTextForCELCode(DashoActivity.act.CelHandler.CelList[i]);
                    // Codes 221 to 237 map to a warning-system channel. When that channel's
                    // warning string is not empty, it replaces the handler's description, followed
                    // by the channel's warning level.
                    if (DashoActivity.act.CelHandler.CelList[i] >= 221 && DashoActivity.act.CelHandler.CelList[i] <= 237)
                    {
                        var channel = celCodeToUserWarningSystemChannel(DashoActivity.act.CelHandler.CelList[i]);
                        if (GlobalWarnings.WarningString[channel] != string.Empty)
                        {
                            text = String.Format("Warning system CH {0}, ", channel) + GlobalWarnings.WarningString[channel] + GlobalWarnings.WarningLevel[channel];
                        }
                    }

                    addItemTextToLayout(ref layout, text);
                }
            }

            Button ok = new Button(context);
            ok.Text = "OK";
            ok.Click += (object? sender, EventArgs e) =>
            {
                Close();
            };
            ok.RequestFocus();
            layout.AddView(ok);
        }
        ScrollView createDiagnosisPopup()
        {
            // Replaces any earlier layout, so the LoadContent call below, and any later ones, fill
            // this new layout.
            layout = new LinearLayout(context);
            layout.Orientation = Android.Widget.Orientation.Vertical;
            layout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            ScrollView scroll = new ScrollView(context);
            scroll.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            scroll.VerticalScrollBarEnabled = true;
            scroll.AddView(layout);

            LoadContent();

            return scroll;
        }

        /// <summary>
        /// Maps 221 to 229 onto channels 1 to 9 and 231 to 237 onto channels 10 to 16, so 231 gives
        /// 10. Any other code, including 230, falls back to channel 1.
        /// </summary>
        int celCodeToUserWarningSystemChannel(int celCode)
        {
            switch (celCode)
            {
                case 221:
                    return 1;
                case 222:
                    return 2;
                case 223:
                    return 3;
                case 224:
                    return 4;
                case 225:
                    return 5;
                case 226:
                    return 6;
                case 227:
                    return 7;
                case 228:
                    return 8;
                case 229:
                    return 9;

                case 231:
                    return 10;
                case 232:
                    return 11;
                case 233:
                    return 12;
                case 234:
                    return 13;
                case 235:
                    return 14;
                case 236:
                    return 15;
                case 237:
                    return 16;
            }
            return 1;
        }

        public void SetView(LinearLayout view, string title)
        {
            // The title argument is overwritten, so the popup always shows "Error Codes". The
            // passed view is not used, and a fresh scroll layout is built on each call.
            title = "Error Codes";
            base.SetView(createDiagnosisPopup(), title);
        }

        private TextView addItemTextToLayout(ref LinearLayout layout, string text)
        {
            TextView textView = new TextView(context);
            textView.Text = text;
            layout.AddView(textView);

            return textView;
        }
    }
}
