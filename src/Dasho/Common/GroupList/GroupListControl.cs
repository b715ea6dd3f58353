/*
 * A button that opens a dialog with a search box above an expandable list of named item groups,
 * and remembers the item picked there. Items stores the full list and binds an adapter that shows
 * it, leaving out Advanced groups unless ShowAdvanced is on. Typing in the box rebuilds _items as
 * filtered copies and rebinds a fresh adapter. A child click reports positions in the shown list,
 * which Adapter_ItemClicked turns into the item's Index; SelectItem then finds that Index in the
 * unfiltered list and stores group and child positions, which SelectedItem and SelectedGroup read
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Dasho.UIControlsWrappers;
using static Android.Widget.ExpandableListView;
using Orientation = Android.Widget.Orientation;

namespace Dasho.Common.GroupList
{
    public class GroupListControl : DashoButton
    {
        private Context _context;
        private Dialog menu;
        private TaskListSecondLevelAdapter adapter;
        /// <summary>
        /// Read only when an adapter is built, so it must be set before Items is assigned or the
        /// dialog opens to affect what is shown.
        /// </summary>
        public bool ShowAdvanced { set; get; }
        public List<ItemsGroup> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                // Both fields point to the same list here; the search box later replaces only
                // _items, and this stays the list that stored selection positions refer to.
                _itemsWithoutFilter = _items;
                List<ItemsGroup> _tempItems = Items;
                if (!ShowAdvanced)
                {
                    _tempItems = Items.Where(q => !q.Advanced).ToList();
                }
                // A new adapter with its own click handler each time, so the list view shows
                // exactly _tempItems and never a stale list.
                adapter = new TaskListSecondLevelAdapter(_context, _tempItems);
                adapter.ItemClicked += Adapter_ItemClicked;
                this.ExpandableListView.SetAdapter(adapter);
            }
        }

        private void Adapter_ItemClicked(int groupPosition, int childPosition)
        {
            // The adapter's positions index the list it shows (searched, advanced groups left
            // out); SelectItem keeps the clicked item as positions in the unfiltered list.
            List<ItemsGroup> shown = ShowAdvanced ? Items : Items.Where(q => !q.Advanced).ToList();
            // Index is the item's own identifier, not a position, so the lookup survives
            // filtering. Example: with advanced group A hidden, shown[0] is group B, and its
            // child's Index finds B's real slot in the unfiltered list.
            SelectItem(shown[groupPosition].LstSecondLevel[childPosition].Index);
            this.Text = SelectedItem().Name;
            if (ItemSelected != null)
            {
                ItemSelected(this,SelectedItem().Index);
            }
            // Dismissing also empties the dialog layout through the DismissEvent handler attached
            // when the dialog was built.
            this.menu.Dismiss();
        }

        public ExpandableListView ExpandableListView { get; set; }

        public string Prompt { get; set; }

        public event Action<GroupListControl, int> ItemSelected;
        /// <summary>
        /// Positions in _itemsWithoutFilter of the selected child and of its group; -1 in both
        /// means nothing is selected.
        /// </summary>
        private int itempos = -1;
        private int grouppos = -1;
        List<ItemsGroup> _items = new List<ItemsGroup>();
        /// <summary>
        /// The full list as last given to Items; search results never replace it.
        /// </summary>
        private List<ItemsGroup> _itemsWithoutFilter = new List<ItemsGroup>();

        public GroupListControl(Context context) : base(context)
        {
            _context = context;
            ExpandableListView = new ExpandableListView(context);
            this.Button.Click += delegate
            {
                // Reassigning the unfiltered list drops any search text effect left from the
                // previous opening and rebuilds the adapter.
                Items = _itemsWithoutFilter;
                // A new dialog on each click, while the ExpandableListView itself is kept and
                // reused across dialogs.
                menu = new Dialog(context);
                menu.SetTitle("Search value");
                ExpandableListView.SetPadding(0, 100, 0, 0);
                var layout = new LinearLayout(context);
                layout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                layout.Orientation = Orientation.Vertical;
                var editText = new EditText(context);
                editText.TextChanged += (o, a) =>
                {
                    // Matching is case-insensitive because both sides pass through ToLower.
                    if (!String.IsNullOrEmpty(editText.Text))
                    {
                        // A group is kept when its header or any child name contains the text;
                        // each kept group is copied, so the trimming below leaves the unfiltered
                        // groups untouched.
                        _items = _itemsWithoutFilter.Where(q => q.HeaderText.ToLower().Contains(editText.Text.ToLower()) || q.LstSecondLevel.Any(e => e.Name.ToLower().Contains(editText.Text.ToLower()))).Select(q => new ItemsGroup(q)).ToList();
                        foreach (ItemsGroup group in _items)
                        {
                            // Children are trimmed by name only, so a group kept by its header
                            // alone can end with no children. Example: text "oil" keeps a group
                            // with children "Oil temp" and "RPM" showing only "Oil temp".
                            group.LstSecondLevel = group.LstSecondLevel.Where(q => q.Name.ToLower().Contains(editText.Text.ToLower())).ToList();
                        }
                    }
                    else
                    {
                        _items = _itemsWithoutFilter;
                    }
                    // Same Advanced filter as the Items setter, now applied to the search result.
                    List<ItemsGroup> _tempItems = Items;
                    if (!ShowAdvanced)
                    {
                        _tempItems = Items.Where(q => !q.Advanced).ToList();
                    }
                    adapter = new TaskListSecondLevelAdapter(_context, _tempItems);
                    adapter.ItemClicked += Adapter_ItemClicked;
                    this.ExpandableListView.SetAdapter(adapter);
                };
                layout.AddView(editText);
                layout.AddView(ExpandableListView);
                // An Android view can have only one parent, so the reused ExpandableListView is
                // detached here before the next click adds it to a new layout.
                menu.DismissEvent += (o, a) => { layout.RemoveAllViews(); };
                menu.SetContentView(layout);
                menu.Show();
                // Expands the first group once the dialog is already showing.
                ExpandableListView.ExpandGroup(0);
            };
        }

        /// <summary>
        /// On the first item whose Index matches, it stores the positions, updates the list view
        /// selection and Text, and returns true; with duplicate Index values the first in group
        /// order wins. With no match nothing changes and it returns false.
        /// </summary>
        public bool SelectItem(int index)
        {
            //Select the item in the list
            bool found = false;
            if (ExpandableListView == null) { return found; }
            for (int i = 0; i < _itemsWithoutFilter.Count; i++)
            {
                ItemsGroup group = _itemsWithoutFilter[i];
                for (int j = 0; j < group.LstSecondLevel.Count; j++)
                {
                    ItemsGroupItem item = group.LstSecondLevel[j];
                    if (item.Index == index)
                    {
                        this.itempos = j;
                        this.grouppos = i;
                        ExpandableListView.SetSelectedGroup(grouppos);
                        ExpandableListView.ExpandGroup(grouppos);
                        ExpandableListView.SetSelectedChild(grouppos, itempos, true);
                        found = true;
                        this.Text = item.Name;
                        break;
                    }
                }
                if (found)
                {
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Returns a fresh placeholder with an empty name and Index -1 when nothing is selected or
        /// the stored positions no longer fit the unfiltered list, such as after Items was set to a
        /// shorter list.
        /// </summary>
        public ItemsGroupItem SelectedItem()
        {
            //Return selected item
            ItemsGroupItem item = new ItemsGroupItem("", -1);
            if (ExpandableListView == null || _itemsWithoutFilter.Count <= grouppos || grouppos == -1 || _itemsWithoutFilter[grouppos].LstSecondLevel.Count <= itempos || itempos == -1)
            {
                return item;
            }
            item = _itemsWithoutFilter[grouppos].LstSecondLevel[itempos];
            return item;
        }

        // A pooled control is handed to the next editor: it starts with nothing selected.
        public override void Clear()
        {
            base.Clear();
            itempos = -1;
            grouppos = -1;
        }

        /// <summary>
        /// Uses the same bounds checks as SelectedItem; the placeholder group has ID -1 and a null
        /// LstSecondLevel.
        /// </summary>
        public ItemsGroup SelectedGroup()
        {
            //Return selected group
            ItemsGroup item = new ItemsGroup() { ID = -1 };
            if (ExpandableListView == null || _itemsWithoutFilter.Count <= grouppos || grouppos == -1)
            {
                return item;
            }
            item = _itemsWithoutFilter[grouppos];
            return item;
        }

        /// <summary>
        /// Position of the selected child inside its group, -1 when none; this is not the item's
        /// Index.
        /// </summary>
        public int SelectedItemPos()
        {
            return this.itempos;
        }

    }

    /// <summary>
    /// Feeds a fixed list of groups to an ExpandableListView and reports each child click as group
    /// and child positions in that list.
    /// </summary>
    public class TaskListSecondLevelAdapter : BaseExpandableListAdapter
    {
        Context context;
        List<ItemsGroup> lstSubItems;

        public event Action<int, int> ItemClicked;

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
        /// Child and group objects are just their positions boxed as Java objects; the row data is
        /// read straight from lstSubItems in the view methods.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return (long)childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return lstSubItems[groupPosition].LstSecondLevel.Count;
        }

        public override Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            // Both branches inflate a new row instead of reusing convertView, so each row carries
            // exactly one click handler holding its current positions; adding handlers to a
            // recycled view would stack handlers from earlier positions.
            if (convertView == null)
            {
                convertView = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.group_item_submenu, null);
                TextView tv = convertView.FindViewById<TextView>(Resource.Id.submenu_title);
                string title = lstSubItems[groupPosition].LstSecondLevel[childPosition].Name;
                tv.Text = title;

                convertView.Click += (s, e) =>
                {
                    if (ItemClicked != null)
                    {
                        ItemClicked(groupPosition, childPosition);
                    }
                };
            }
            else
            {
                convertView = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.group_item_submenu, null);
                TextView tv = convertView.FindViewById<TextView>(Resource.Id.submenu_title);
                string title = lstSubItems[groupPosition].LstSecondLevel[childPosition].Name;
                convertView.Click += (s, e) =>
                {
                    if (ItemClicked != null)
                    {
                        ItemClicked(groupPosition, childPosition);
                    }
                };
                tv.Text = title;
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

        /// <summary>
        /// Group rows do reuse convertView and only rewrite the header text; they carry no click
        /// handler, so expanding and collapsing stay with the list view.
        /// </summary>
        public override Android.Views.View GetGroupView(int groupPosition, bool isExpanded, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            ItemsGroup headerInfo = lstSubItems[groupPosition];

            if (convertView == null)
            {
                convertView = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.group_item, null);
                TextView tv = convertView.FindViewById<TextView>(Resource.Id.submenu_title);
                
                tv.Text = headerInfo.HeaderText;
            }
            else
            {
                TextView tv = convertView.FindViewById<TextView>(Resource.Id.submenu_title);
                if (tv != null)
                    tv.Text = headerInfo.HeaderText;
            }
            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }
    }

    public class ItemsGroup
    {
        public string HeaderText { get; set; }
        public int ID { get; set; }
        public List<ItemsGroupItem> LstSecondLevel { get; set; }
        public bool Advanced { get; set; } = false;

        public ItemsGroup() { }
        /// <summary>
        /// Deep copy: the child list and every child are new objects, so trimming the copy's
        /// children leaves the source group as it was.
        /// </summary>
        public ItemsGroup(ItemsGroup itemsGroup)
        {
            this.HeaderText = itemsGroup.HeaderText;
            this.ID = itemsGroup.ID;
            this.Advanced = itemsGroup.Advanced;
            this.LstSecondLevel = new List<ItemsGroupItem>();
            foreach (ItemsGroupItem item in itemsGroup.LstSecondLevel)
            {
                this.LstSecondLevel.Add(new ItemsGroupItem(item.Name, item.Index));
            }
        }
    }

    /// <summary>
    /// Derives from Java.Lang.Object; ToString returns Name, so the item displays as its name.
    /// </summary>
    public class ItemsGroupItem : Java.Lang.Object
    {
        public string Name = "";
        /// <summary>
        /// The identifier that SelectItem looks up and ItemSelected reports; it is not a position
        /// in any list.
        /// </summary>
        public int Index;

        public override string ToString()
        {
            return this.Name;
        }

        public ItemsGroupItem(string _Name, int _Index)
        {
            this.Name = _Name;
            this.Index = _Index;
        }
    }
}
