/*
 * An expandable list adapter over a List<ItemsGroup> that shows each group's HeaderText and each
 * child's Name. In multi mode each child row has a checkbox; its changes raise ItemChecked with
 * the group position, child position and checked state. In single mode a row click raises
 * ItemClicked with the two positions. checkedIndexs is the caller's list of item indexes and
 * decides which checkboxes start checked. GetChildView inflates a new row on every call and
 * subscribes new handlers. Groups and children are identified by their positions.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Dasho.Common.GroupList;
using Java.Lang;
using System;
using System.Collections.Generic;

namespace TalreRo
{
    public class TaskListSecondLevelAdapter : BaseExpandableListAdapter
    {
        private Context context;
        private List<ItemsGroup> lstSubItems;
        public bool IsMultiActive = false;
        public event Action<int, int> ItemClicked;
        public event Action<int, int, bool> ItemChecked;
        /// <summary>
        /// Holds item Index values, not positions, so a pre-checked row is still found after the
        /// list is filtered and its positions change.
        /// </summary>
        public List<int> checkedIndexs = new List<int>();
        Dictionary<int, List<int>> selectedGroups = new Dictionary<int, List<int>>();
        public TaskListSecondLevelAdapter(Context context, List<ItemsGroup> lstSubItems, List<int> indexs, Dictionary<int, List<int>> groups, bool IsMultiActive)
        {
            this.context = context;
            this.lstSubItems = lstSubItems;
            this.checkedIndexs = indexs;
            this.IsMultiActive = IsMultiActive;
            this.selectedGroups = groups;
        }
        /// <summary>
        /// Leaves IsMultiActive false, so this adapter builds only single-select rows and starts
        /// with an empty checkedIndexs list.
        /// </summary>
        public TaskListSecondLevelAdapter(Context context, List<ItemsGroup> lstSubItems)
        {
            this.context = context;
            this.lstSubItems = lstSubItems;
        }
        public override int GroupCount
        {
            get
            {
                return lstSubItems.Count;
            }
        }
        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Returns the position rather than the item; rows look items up through lstSubItems.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return childPosition;
        }
        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }
        public override int GetChildrenCount(int groupPosition)
        {
            return this.lstSubItems[groupPosition].LstSecondLevel.Count;
        }
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {

            // Both branches inflate a fresh row, so convertView only selects which branch runs and
            // is never reused.
            if (convertView == null)
            {
                LayoutInflater layoutInflater = (LayoutInflater)this.context.GetSystemService(Context.LayoutInflaterService);

                string sublistItem = this.lstSubItems[groupPosition].LstSecondLevel[childPosition].Name;
                if (IsMultiActive)
                {
                    convertView = layoutInflater.Inflate(Resource.Layout.multiton_list, null);
                    var text = convertView.FindViewById<TextView>(Resource.Id.prompt);
                    var box = convertView.FindViewById<CheckBox>(Resource.Id.multitxt_checkbox);
                    if (this.checkedIndexs.Contains(this.lstSubItems[groupPosition].LstSecondLevel[childPosition].Index))
                    {
                        // The box is checked before the handler is attached, so pre-checked rows
                        // raise no ItemChecked.
                        box.Checked = true;
                    }
                    box.CheckedChange += (s, e) => 
                    {
                        // At the cap, a user's check is undone here. That assignment raises
                        // CheckedChange again, so ItemChecked fires twice with false, and the
                        // control's presence toggle adds and then removes the index, leaving the
                        // selection as it was.
                        if (GUIItemLogger.maxRTNames <= GUIItemLogger.ActiveValues)
                        {
                            box.Checked = false;
                        }
                        if (box.Checked)
                        {
                            text.SetTextColor(Android.Graphics.Color.Green);
                        }
                        else
                        {
                            text.SetTextColor(Android.Graphics.Color.White);
                        }
                        ItemChecked?.Invoke(groupPosition, childPosition, box.Checked);
                    };
                    text.Text = sublistItem;
                }
                else
                {
                    convertView = layoutInflater.Inflate(Resource.Layout.singlerow, null);
                    var text = convertView.FindViewById<TextView>(Resource.Id.expandsubItem);
                    // The positions raised are those of the list this adapter was built with,
                    // which may be the filtered one.
                    convertView.Click += (s, e) =>
                    {
                        text.SetTextColor(Android.Graphics.Color.Green);
                        ItemClicked?.Invoke(groupPosition, childPosition);
                    };
                    text.Text = sublistItem;
                }
            }
            else
            {
                LayoutInflater layoutInflater = (LayoutInflater)this.context.GetSystemService(Context.LayoutInflaterService);

                string sublistItem = this.lstSubItems[groupPosition].LstSecondLevel[childPosition].Name;
                if (IsMultiActive)
                {                
                    convertView = layoutInflater.Inflate(Resource.Layout.multiton_list, null);
                    var text = convertView.FindViewById<TextView>(Resource.Id.prompt);
                    var box = convertView.FindViewById<CheckBox>(Resource.Id.multitxt_checkbox);
                    text.Text = sublistItem;                   
                    if (this.checkedIndexs.Contains(this.lstSubItems[groupPosition].LstSecondLevel[childPosition].Index))
                    {
                        box.Checked = true;                        
                    }
                    box.CheckedChange += (s, e) =>
                    {
                        if (GUIItemLogger.maxRTNames <= GUIItemLogger.ActiveValues)
                        {
                            box.Checked = false;
                        }
                        if (box.Checked)
                        {
                            text.SetTextColor(Android.Graphics.Color.Green);
                        }
                        else
                        {
                            text.SetTextColor(Android.Graphics.Color.White);
                        }
                        ItemChecked?.Invoke(groupPosition, childPosition, box.Checked);
                    };
                    // Because the box was set before the handler was attached, the label colour
                    // for a pre-checked row is set here directly.
                    if (box.Checked)
                    {
                        text.SetTextColor(Android.Graphics.Color.Green);
                    }
                    else
                    {
                        text.SetTextColor(Android.Graphics.Color.White);
                    }
                }
                else
                {
                    convertView = layoutInflater.Inflate(Resource.Layout.singlerow, null);
                    var text = convertView.FindViewById<TextView>(Resource.Id.expandsubItem);
                    text.Text = sublistItem;
                    convertView.Click += (s, e) =>
                    {
                        text.SetTextColor(Android.Graphics.Color.Green);
                        ItemClicked?.Invoke(groupPosition, childPosition);
                    };
                }
                
            }
            return convertView;
        }
        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return groupPosition;
        }
        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // A given convertView is reused for group rows, and only the header text is rewritten.
            ItemsGroup item = this.lstSubItems[groupPosition];
            if (convertView == null)
            {
                LayoutInflater layoutInflater = (LayoutInflater)this.context.GetSystemService(Context.LayoutInflaterService);
                convertView = layoutInflater.Inflate(Resource.Layout.first_level_row, null);
                TextView txtListHeader = convertView.FindViewById<TextView>(Resource.Id.expandsubItem);
                txtListHeader.Text = item.HeaderText;
            }
            else
            {
                TextView txtListHeader = convertView.FindViewById<TextView>(Resource.Id.expandsubItem);
                txtListHeader.Text = item.HeaderText;
            }
            return convertView;
        }
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }
    }
}
