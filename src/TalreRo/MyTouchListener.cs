/*
 * Consumes every touch event on the view it is attached to by returning true.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Gms.Wearable;

namespace TalreRo
{
    public class MyTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        public bool OnTouch(View v, MotionEvent e)
        {
            return true;
        }
    }
}
