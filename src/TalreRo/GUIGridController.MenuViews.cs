/*
 * Builds the Android widgets for the controller's popup menus: two spinners that change the logger
 * item's on-screen size and its datapoint count, plus helpers that create title text, plain text
 * and gray divider lines. Each spinner fills an ArrayAdapter from a list and preselects
 * ItemLogger's current value. Its ItemSelected handler writes a changed value back to ItemLogger,
 * persists it through SaveLogger, closes popUp and invalidates mainView. The Add helpers append
 * the new view to a given LinearLayout, while GetTitleText and GetText return an unattached view
 * for the caller to place.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace TalreRo
{
    public partial class GUIGridController
    {
        /// <summary>
        /// Offers up to five logger sizes, each two to six cells smaller than the grid along one
        /// axis and full length along the other. With a 17 by 8 grid in landscape the candidates
        /// are 15x8, 14x8, 13x8, 12x8 and 11x8, largest first. Each is tested at the top-left cell.
        /// </summary>
        private Spinner Getsizemenu()
        {

            var spinner = new Spinner(mainView.act);
            spinner.SetBackgroundResource(Resource.Drawable.myBorder);
            List<GridSize> sizes = new List<GridSize>();

            // maxx and maxy are the grid's extents along its first and second array dimension,
            // used as the X and Y of GridSize.
            var maxx = gridRects.GetLength(0);
            var maxy = gridRects.GetLength(1);
            GridPos topLeft = new GridPos(0, 0);
            // Landscape shrinks the width and keeps the full height; vertical shrinks the height
            // and keeps the full width.
            if(!IsVertical)
            {
                TestIfSizeFitsSpotAndAddToList(ref sizes, new GridSize(maxx - 2, maxy), topLeft, ItemLogger);
                TestIfSizeFitsSpotAndAddToList(ref sizes, new GridSize(maxx - 3, maxy), topLeft, ItemLogger);
                TestIfSizeFitsSpotAndAddToList(ref sizes, new GridSize(maxx - 4, maxy), topLeft, ItemLogger);
                TestIfSizeFitsSpotAndAddToList(ref sizes, new GridSize(maxx - 5, maxy), topLeft, ItemLogger);
                TestIfSizeFitsSpotAndAddToList(ref sizes, new GridSize(maxx - 6, maxy), topLeft, ItemLogger);
            }
            else
            {
                TestIfSizeFitsSpotAndAddToList(ref sizes, new GridSize(maxx, maxy-2), topLeft, ItemLogger);
                TestIfSizeFitsSpotAndAddToList(ref sizes, new GridSize(maxx, maxy-3), topLeft, ItemLogger);
                TestIfSizeFitsSpotAndAddToList(ref sizes, new GridSize(maxx, maxy-4), topLeft, ItemLogger);
                TestIfSizeFitsSpotAndAddToList(ref sizes, new GridSize(maxx, maxy-5), topLeft, ItemLogger);
                TestIfSizeFitsSpotAndAddToList(ref sizes, new GridSize(maxx, maxy-6), topLeft, ItemLogger);
            }


            spinner.Adapter = new ArrayAdapter<GridSize>(mainView.act, Android.Resource.Layout.SimpleSpinnerItem, sizes);
            spinner.Prompt = GlobalVars.Texts.SizeText;

            // FindIndex gives -1 when the logger's current size is not among the offered
            // candidates.
            int selectionid = sizes.FindIndex(g => g.Y == ItemLogger.GetCurrentGUISize.Y && g.X == ItemLogger.GetCurrentGUISize.X);

            spinner.SetSelection(selectionid);

            // The lambda captures sizes, so SelectedItemPosition indexes the same list the adapter
            // shows.
            spinner.ItemSelected += (sender, e) =>
            {
                var spinner = sender as Spinner;


                GridSize selected = sizes[spinner.SelectedItemPosition];
                // Comparing with the current size makes picking the already active size do
                // nothing. That includes the selection event Android raises for the preselected
                // entry.
                if(selected.X != ItemLogger.GetCurrentGUISize.X || selected.Y != ItemLogger.GetCurrentGUISize.Y)
                {

                    ItemLogger.SetGUISize(selected);
                    // ReCalculateSurface gets the full grid extents and this controller, not the
                    // chosen size; SaveLogger then writes the logger settings to preferences.
                    ItemLogger.ReCalculateSurface(maxx,maxy, this);
                    SaveLogger();

                    // The popup is closed and the static flag set before Invalidate requests a
                    // redraw with the new size.
                    popUp.Dismiss();
                    PopupMenuOpen = false;
                    IsStaticDirty = true;
                    mainView.Invalidate();
                }
                

            };
            return spinner;
        }


        /// <summary>
        /// Follows the same pattern as Getsizemenu for the datapoint count. Choices come from
        /// GetDatapointSizes, and IndexOf preselects the current count or gives -1 when it is
        /// absent. A changed pick is stored and saved. Unlike the size menu it neither recalculates
        /// the surface nor sets IsStaticDirty.
        /// </summary>
        private Spinner GetDatapointSize()
        {
            var spinner = new Spinner(mainView.act);

            List<int> sizes = ItemLogger.GetDatapointSizes();

            spinner.Adapter = new ArrayAdapter<int>(mainView.act, Android.Resource.Layout.SimpleSpinnerItem, sizes);
            spinner.Prompt = GlobalVars.Texts.DatapointsSize;
            spinner.SetBackgroundResource(Resource.Drawable.myBorder);
            int selectionid = sizes.IndexOf(ItemLogger.GetCurrentDatapointSize);
            spinner.SetSelection(selectionid);

            spinner.ItemSelected += (sender, e) =>
            {
                var spinner = sender as Spinner;
                int selected = sizes[spinner.SelectedItemPosition];

                if (selected != ItemLogger.GetCurrentDatapointSize)
                {
                    ItemLogger.SetDatapointSize(selected);
                    SaveLogger();

                    popUp.Dismiss();
                    PopupMenuOpen = false;

                    mainView.Invalidate();

                }
                
            };
            return spinner;
        }




        private TextView AddTitleTextToLayout(ref LinearLayout layout, string text)
        {
            TextView textView = new TextView(mainView.act);
            textView.Text = text;
            //Magic number with only this text looks reasonably cool
            textView.SetTextSize(Android.Util.ComplexUnitType.Sp, 20f);

            layout.AddView(textView);
            return textView;
        }


        private void AddHorizontalLine(ref LinearLayout layout)
        {
            View view = new View(mainView.act);
            // LayoutParams sizes are in pixels: a full-width bar 2 px tall with 10 px of margin
            // above and below.
            view.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 2) { TopMargin = 10, BottomMargin = 10 };
            view.SetBackgroundColor(Color.Gray);
            layout.AddView(view);
        }
        private void AddVerticallLine(LinearLayout layout, MainView mainView)
        {
            View view = new View(mainView.act);
            // Vertical counterpart: a bar 3 px wide and full height. It takes its context from the
            // mainView argument rather than the field.
            view.LayoutParameters = new LinearLayout.LayoutParams(3, ViewGroup.LayoutParams.MatchParent) { TopMargin = 10, BottomMargin = 10 };
            view.SetBackgroundColor(Color.Gray);
            layout.AddView(view);
        }


        private TextView AddItemTextToLayout(ref LinearLayout layout, string text)
        {
            TextView textView = new TextView(mainView.act);
            textView.Text = text;

            layout.AddView(textView);
            return textView;
        }



        /// <summary>
        /// Unlike the Add helpers, uses Activity1.act as context and returns the view without
        /// adding it to any layout. When center is true the text gravity is set to Center.
        /// </summary>
        protected TextView GetTitleText(string text, bool center = false)
        {
            TextView textView = new TextView(Activity1.act);
            textView.Text = text;
            //Magic number with only this text looks reasonably cool
            textView.SetTextSize(Android.Util.ComplexUnitType.Sp, 20f);
            if(center)
            {
                textView.Gravity=Android.Views.GravityFlags.Center;
            }
            return textView;
        }

        protected TextView GetText(string text)
        {
            TextView textView = new TextView(Activity1.act);
            textView.Text = text;
            return textView;
        }


    }
}
