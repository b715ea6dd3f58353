/*
 * A Button that opens a searchable, expandable list of grouped items when it is clicked, and
 * reports what the user picks. Clicking builds a layout with an EditText over the shared
 * ExpandableListView, shown in a plain Dialog or an AlertDialog depending on the multi and clear
 * modes. Typing filters _items while _itemsWithoutFilter keeps the full list. Every rebuild of the
 * adapter shares selectedItems and selectedGroups with it. In single mode a clicked child is
 * resolved back into the full list and stored as grouppos/itempos, which SelectedItem and
 * SelectedGroup read. In multi mode checkbox changes update the two selection collections and
 * raise ItemChecked.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Dasho.Common.GroupList;
using System.Collections.Generic;
using System.Linq;
using Plugin.CurrentActivity;
using System;

namespace TalreRo
{
	public class GroupListControl : Button
	{
		/// <summary>
		/// Child and group positions of the current choice in Items; -1 means nothing is chosen,
		/// and SelectedItem and SelectedGroup then return placeholders.
		/// </summary>
		private int itempos = -1;
		private int grouppos = -1;
		private bool IsMultiActive = false;
		private bool IsClearActive = false;
		private Android.Content.Context _context;
		private List<ItemsGroup> _items = new List<ItemsGroup>();
		/// <summary>
		/// The full list that filtering starts from and that each open, pick and dismissal
		/// restores.
		/// </summary>
		private List<ItemsGroup> _itemsWithoutFilter = new List<ItemsGroup>();
		public List<ItemsGroup> Items
		{
			get
			{ return _items; }
			set
			{
				_items = value;
				// Whatever is assigned here becomes the new unfiltered base, so the search filter
				// writes _items directly instead of going through this setter.
				_itemsWithoutFilter = _items;
				// The adapter gets the same selectedItems and selectedGroups objects rather than
				// copies, so rows it builds later see checks made here and removals made by
				// UncheckItem.
				adapter = new TaskListSecondLevelAdapter(_context, Items, selectedItems, selectedGroups, IsMultiActive);
				adapter.ItemClicked += Adapter_ItemClicked;
				adapter.ItemChecked += Adapter_ItemChecked;
				ExpandableListView.SetAdapter(adapter);
			}
		}
		public List<int> selectedItems = new List<int>();
		public Dictionary<int, List<int>> selectedGroups = new Dictionary<int, List<int>>();
		/// <summary>
		/// Removes one item index from selectedItems. An index that is not in the list leaves it
		/// unchanged, and selectedGroups is not touched.
		/// </summary>
		public void UncheckItem(int item)
        {
			try
            {
				selectedItems.Remove(item);
            }
			catch (Exception ex)
            {
            }
        }
		/// <summary>
		/// selectedItems is toggled by whether the index is present, whatever _checked says, while
		/// selectedGroups follows _checked. Example: the child at group 2, position 0 with Index 7
		/// is checked, so 7 is added, IsAdded is true and selectedGroups[2] becomes [0]. Unchecking
		/// removes 7, removes 0 from the list, and drops key 2 once its list is empty. The
		/// positions stored are those of the list shown at the time, which may be filtered.
		/// </summary>
		private void Adapter_ItemChecked(int grouppos, int itempos, bool _checked)
		{
			var item = Items[grouppos].LstSecondLevel[itempos].Index;
			bool IsAdded = false;
			if (!selectedItems.Contains(item))
			{
				selectedItems.Add(item);
				IsAdded = true;
			}
			else
			{
				selectedItems.Remove(item);
			}
			if (_checked)
			{
				if (!selectedGroups.ContainsKey(grouppos))
				{
					selectedGroups.Add(grouppos, new List<int>());
				}
				selectedGroups[grouppos].Add(itempos);
			}
			else
			{
				if (selectedGroups.ContainsKey(grouppos))
				{
					selectedGroups[grouppos].Remove(itempos);
					if (selectedGroups[grouppos].Count < 1)
						selectedGroups.Remove(grouppos);
				}
			}

			ItemChecked?.Invoke(item, IsAdded);
		}

		private void Adapter_ItemClicked(int groupPosition, int childPosition)
		{
			if (!IsMultiActive)
			{
				// The clicked positions index the list as shown, which the search may have filtered;
				// the selection is kept in the full list, which the next open shows.
				var index = Items[groupPosition].LstSecondLevel[childPosition].Index;
				// Items is reset before SelectItem so that grouppos and itempos are found in the
				// full list, which SelectedItem reads after the dialog closes.
				Items = _itemsWithoutFilter;
				SelectItem(index);
				Text = this.SelectedItem().Name;
                if (ItemSelected != null)
                {
					ItemSelected.Invoke();
				}

				if (NewItemSelected != null)
                {
					NewItemSelected.Invoke(this.SelectedItem().Index);
                }
				// In clear mode the visible dialog is newMenu, and menu was only created, so both
				// are dismissed.
				menu.Dismiss();
				if (IsClearActive)
                {
					newMenu.Dismiss();
				}
            }
			// Detaching the list from menuLayout lets the next click add the same
			// ExpandableListView to a new layout, since an Android view can have only one parent.
			menuLayout.RemoveAllViews();
		}

		public event Action ItemSelected;

		public event Action<int> NewItemSelected;
		public event Action<int, bool> ItemChecked;
		public ExpandableListView ExpandableListView { get; set; }
		public string Prompt { get; set; }

		private Android.Widget.RelativeLayout menuLayout;
		/// <summary>
		/// IsMultiActive takes precedence: when both flags are true, the click handler builds the
		/// multi-select dialog with a Close button.
		/// </summary>
		public GroupListControl(Context context, bool IsMultiActive = false, bool IsClearActive = false) : base(context)
		{
			this.SetBackgroundResource(Resource.Drawable.edittext);
			this.IsMultiActive = IsMultiActive;
			this.IsClearActive = IsClearActive;
			_context = context;

			// One list view is created here and reused by every dialog, which is why each close
			// path removes it from menuLayout.
			this.ExpandableListView = new ExpandableListView(context);			
            this.Click += (a, b) =>
            {
                try
                {
					// Each open starts from the full list, dropping any filter left by the
					// previous search.
					Items = _itemsWithoutFilter;
					menu = new Dialog(context);
					menu.SetTitle("Search value");
					// The 100-pixel top padding keeps room for the EditText, which is added after
					// the list to the same RelativeLayout and so sits at the top, over it.
					ExpandableListView.SetPadding(0, 100, 0, 0);
					menuLayout = new Android.Widget.RelativeLayout(context);
					menuLayout.LayoutParameters = new Android.Views.ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);
					var editText = new EditText(context);
					editText.LayoutParameters = new Android.Views.ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
					// Filters case-insensitively. Example: with "ab", a group is kept if its
					// header or any child name contains "ab". The kept groups are new ItemsGroup
					// objects whose children are then narrowed to names containing "ab", so a
					// group matched only by its header shows no children. An empty box restores
					// the full list.
					editText.TextChanged += delegate (object o, Android.Text.TextChangedEventArgs v)
					{
						if (!string.IsNullOrEmpty(editText.Text))
						{
							_items = _itemsWithoutFilter.Where(x => x.HeaderText.ToLower().Contains(editText.Text.ToLower()) || x.LstSecondLevel.Any(y => y.Name.ToLower().Contains(editText.Text.ToLower()))).Select(x => new ItemsGroup(x)).ToList();
							foreach (var item in _items)
							{
								item.LstSecondLevel = item.LstSecondLevel.Where(x => x.Name.ToLower().Contains(editText.Text.ToLower())).ToList();
							}
						}
						else
						{
							_items = _itemsWithoutFilter;
						}
						adapter = new TaskListSecondLevelAdapter(_context, _items, selectedItems, selectedGroups, IsMultiActive);
						adapter.ItemClicked += Adapter_ItemClicked;
						adapter.ItemChecked += Adapter_ItemChecked;
						ExpandableListView.SetAdapter(adapter);
					};
					// Enter adds a newline to the text. When the text ends in one, the keyboard is
					// hidden and the first '\n' is removed. Example: "abc\n" becomes "abc" with
					// the cursor at 3. SetText raises TextChanged again, so the filter reruns on
					// the cleaned text.
					editText.TextChanged += (sender, e) =>
					{
						if (e.Text.Count() > 0 && e.Text.Last() == '\n')
						{
							try
							{
								var inputManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
								inputManager.HideSoftInputFromWindow(editText.WindowToken, HideSoftInputFlags.None);
							}
							catch (Exception ex)
							{ }
							finally
							{
								var editchars = e.Text.ToList();
								editchars.Remove('\n');
								editText.SetText(string.Join("", editchars), TextView.BufferType.Normal);
								editText.SetSelection((editText.Text.Length));
							}
						}
					};
					menuLayout.AddView(ExpandableListView);
					menuLayout.AddView(editText);
					// Multi mode shows an AlertDialog with a Close button, clear mode one with a
					// Clear button, and otherwise the plain Dialog is shown. The unshown menu
					// still gets a DismissEvent handler.
					if (IsMultiActive)
					{
						menu.DismissEvent += (t, v) =>
						{
							menuLayout.RemoveAllViews();
						};

						var builder = new AlertDialog.Builder(context)
						.SetTitle("Search value")
						.SetPositiveButton("Close", (s, x) =>
						{
							menuLayout.RemoveAllViews();
						})
						.SetView(menuLayout);
		
						newMenu = builder.Create();
						newMenu.DismissEvent += (y, z) =>
						{
							menuLayout.RemoveAllViews();
						};
						newMenu.Show();
					}
					else if (IsClearActive)
                    {
						menu.DismissEvent += (t, v) =>
						{
							menuLayout.RemoveAllViews();
						};
						
						var builder = new AlertDialog.Builder(context)
						.SetTitle("Search value")
						.SetPositiveButton("Clear", (s, x) =>
						{
							// With both positions at -1, SelectedItem returns the ("", -1)
							// placeholder and SelectedGroup returns a group with ID -1.
							itempos = -1;
							grouppos = -1;
							newMenu.Dismiss();
							this.Text = GlobalVars.Texts.RTValueText;
						})
						.SetView(menuLayout);

						newMenu = builder.Create();
						newMenu.DismissEvent += (y, z) =>
						{
							menuLayout.RemoveAllViews();
							// Restoring the full list on dismissal keeps Items the same list that
							// SelectItem resolved the positions against.
							Items = _itemsWithoutFilter;
						};
						newMenu.Show();
					}
					else
					{
						menu.DismissEvent += (t, v) =>
						{
							menuLayout.RemoveAllViews();
							Items = _itemsWithoutFilter;
						};
						menu.SetContentView(menuLayout);
						menu.Show();
					}
				}
				catch (Exception ex)
				{
					// A failure while building the dialog detaches any views already added and
					// only writes a log entry; the button stays usable.
					this.menuLayout.RemoveAllViews();
					Activity1.act.AddLog("Failed to build menu");
                }
			};
		}
		private Dialog menu;
		private Dialog newMenu;
		private TaskListSecondLevelAdapter adapter;
		/// <summary>
		/// Scans Items in order and stops at the first child whose Index matches. It stores that
		/// child's positions, expands and selects it in the list view and shows its name as the
		/// button text. It returns false, leaving the positions unchanged, when the list view is
		/// null or no child matches.
		/// </summary>
		public bool SelectItem(int index) 
		{
			bool Selected = false;
            if (ExpandableListView == null)
            {
				return Selected;			
			}
			for (int i = 0; i < Items.Count; i++)
            {
				var item = Items[i];
				for (int j = 0; j < item.LstSecondLevel.Count; j++)
				{
					var sitem = item.LstSecondLevel[j];
					if (sitem.Index == index)
					{
						this.itempos = j;
						this.grouppos = i;						
						ExpandableListView.SetSelectedGroup(this.grouppos);
						ExpandableListView.ExpandGroup(this.grouppos);
						ExpandableListView.SetSelectedChild(this.grouppos, this.itempos, true);
						Selected = true;
						Text = sitem.Name;
						break;
					}
				}
				if (Selected)
					break;
			}
			return Selected;
		}
		public ItemsGroupItem SelectedItem()
		{
			var _selectedItem = new ItemsGroupItem("", -1);
			// Positions are checked against the current Items, so the placeholder is returned when
			// they are -1 or past the end of that list.
			if (ExpandableListView == null || Items.Count <= this.grouppos || this.grouppos == -1 || Items[this.grouppos].LstSecondLevel.Count <= this.itempos || this.itempos == -1)
			{
				return _selectedItem;
			}
			_selectedItem = Items[this.grouppos].LstSecondLevel[this.itempos];
			return _selectedItem;
		}
		public ItemsGroup SelectedGroup()
        {
			var _selectedItem = new ItemsGroup() { ID = -1 };
			// Only the group position is checked, so a group is returned even when itempos is -1.
			if (ExpandableListView == null || Items.Count <= this.grouppos || this.grouppos == -1)
			{
				return _selectedItem;
			}
			_selectedItem = Items[this.grouppos];
			return _selectedItem;
		}
		public int SelectedItemPos()
		{
			return this.itempos;
		}
	}
}
