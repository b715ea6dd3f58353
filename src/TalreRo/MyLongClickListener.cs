/*
 * Switches a given frame layout between visible and gone on each long press of the view it is
 * attached to. An invisible layout also becomes visible.
 */
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.IO;
using System;

namespace TalreRo
{
    public class MyLongClickListener : Java.Lang.Object, View.IOnLongClickListener
    {

        //declaring frame layout object

        FrameLayout _blockingFrameLayout;

        public MyLongClickListener(FrameLayout blockingFrameLayout)
        {
            this._blockingFrameLayout = blockingFrameLayout;
        }


        public bool OnLongClick(View v)
        {

            //check if it is visible

            if (_blockingFrameLayout.Visibility == ViewStates.Visible)

            //hide it

            _blockingFrameLayout.Visibility = ViewStates.Gone;

            //else make it visible

            else _blockingFrameLayout.Visibility = ViewStates.Visible;

            // Returning true consumes the long press, so no ordinary click fires after it.
            return true;

        }
    }
}
