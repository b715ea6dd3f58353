/*
 * Groups a set of props under one expandable header and keeps the header's visibility in step with
 * its children. AddProp links each prop back to the group and listens for its visibility changes.
 * CreateControl builds the header lazily and places every prop editor inside the header's content
 * view. RemoveControl removes the editors and drops the header, so the next CreateControl builds a
 * fresh one.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Dasho.Common;
using Dasho.UIControlsWrappers;
using System;
using System.Collections.Generic;

namespace Dasho
{
    class DashoPropsGroup
    {
        ExpandableView groupItem = null;
        Context context;

        public String Name { get; set; }
        public List<DashoProp> Props { get; set; } = new List<DashoProp>();

        public DashoPropsGroup(string name, Context context)
        {
            this.Name = name;
            this.context = context;
        }

        public void AddProp(DashoProp dashoProp)
        {
            dashoProp.Group = this;
            dashoProp.HasParent = true;
            dashoProp.OnVisibilityUpdated += onChildPropUpdateVisibility;
            Props.Add(dashoProp);

        }

        public void CreateControl(DashoLinearLayout view, int margin, bool showAdvancedSettings)
        {
            if (groupItem == null)
            {
                groupItem = new ExpandableView(context, Name, false);
            }
            view.AddView(groupItem);
            CreatePropsControls(view, margin, showAdvancedSettings);

        }

        public void RemoveControl()
        {
            if (groupItem != null)
            {
                foreach (DashoProp prop in Props)
                {
                    prop.RemoveEditorControl(groupItem.ContentView);
                }
                groupItem.RemoveAllViews();
                groupItem.Clean();
                groupItem = null;
            }
        }

        /// <summary>
        /// Needs groupItem, so it is only valid after CreateControl and before RemoveControl.
        /// </summary>
        public void CreatePropsControls(DashoLinearLayout view, int margin, bool showAdvancedSettings)
        {
            foreach (DashoProp prop in Props)
            {
                prop.CreateEditorControl(groupItem.ContentView, margin, showAdvancedSettings);
            }
        }


        /// <summary>
        /// Hides the header when no prop is visible, which includes a group with no props, and
        /// shows it otherwise; before CreateControl there is no header to update.
        /// </summary>
        private void onChildPropUpdateVisibility()
        {
            bool isGone = true;
            foreach (DashoProp prop in Props)
            {
                if (prop.Visible)
                {
                    isGone = false;
                    break;
                }
            }

            if (groupItem != null)
            {
                groupItem.Visibility = isGone ? ViewStates.Gone : ViewStates.Visible;
            }

        }


    }
}
