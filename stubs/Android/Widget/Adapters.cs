// Stand-in of the Android.Widget adapters and adapter views (Mono.Android): BaseAdapter, ArrayAdapter
// (the non-generic one hands back the objects it was given), Spinner (SetSelection raises
// ItemSelected), ExpandableListView with BaseExpandableListAdapter, and the framework's
// Android.Resource ids of the simple item layouts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Text1 = 16908308;
        }

        public sealed partial class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleSpinnerItem = 17367048;
        }
    }
}

namespace Android.Widget
{
    public interface IAdapter : IDisposable
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { }

    public interface ISpinnerAdapter : IAdapter { }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        /// <summary>
        /// Only this internal event is raised; there is no RegisterDataSetObserver, through which
        /// the platform's adapters tell their observers about changes.
        /// </summary>
        internal event Action DataSetChanged;
        public void NotifyDataSetChanged() => DataSetChanged?.Invoke();
    }

    public partial class ArrayAdapter : BaseAdapter
    {
        internal readonly List<object> items;
        readonly int resource;

        public ArrayAdapter(Context context, int textViewResourceId) : this(context, textViewResourceId, (IList)null) { }

        public ArrayAdapter(Context context, int textViewResourceId, IList objects)
        {
            Context = context;
            resource = textViewResourceId;
            items = objects?.Cast<object>().ToList() ?? new List<object>();
        }

        public Context Context { get; }
        public override int Count => items.Count;
        public override Java.Lang.Object GetItem(int position) => ToJava(items[position]);
        public override long GetItemId(int position) => position;

        public void Add(Java.Lang.Object item)
        {
            items.Add(item);
            NotifyDataSetChanged();
        }

        /// <summary>The item's text (ToString) in the TextView of the resource layout (the root or android:id/text1).</summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(Context).Inflate(resource, parent, false);
            // When the root is not a TextView, this stub falls back to the android:id/text1 child.
            // The platform ArrayAdapter, given only a resource id, expects the root itself to be a
            // TextView and throws otherwise.
            var text = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1);
            // A null item shows as empty text here, whereas the platform ArrayAdapter calls
            // toString on the item and fails on null.
            text.Text = items[position]?.ToString() ?? "";
            return view;
        }

        /// <summary>The item as the platform hands it back: itself when a Java object, else boxed.</summary>
        internal static Java.Lang.Object ToJava(object o) => o switch
        {
            null => null,
            Java.Lang.Object j => j,
            string s => s,
            bool b => b,
            int i => i,
            long l => l,
            float f => f,
            double d => d,
            _ => new Boxed(o),
        };

        sealed class Boxed : Java.Lang.Object
        {
            readonly object value;
            public Boxed(object value) { this.value = value; }
            public override string ToString() => value.ToString();
            public override bool Equals(object obj) => obj is Boxed b ? Equals(value, b.value) : Equals(value, obj);
            public override int GetHashCode() => value.GetHashCode();
        }
    }

    public partial class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId) { }
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, (IList)objects?.ToList()) { }
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, objects) { }

        public new T GetItem(int position) => (T)items[position];

        public void Add(T item)
        {
            items.Add(item);
            NotifyDataSetChanged();
        }
    }

    public abstract partial class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context) : base(context) { }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent; View = view; Position = position; Id = id;
            }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        internal bool HasItemSelectedHandlers => ItemSelected != null;
        internal void RaiseItemSelected(View view, int position, long id) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));
    }

    public abstract partial class AdapterView<T> : AdapterView where T : IAdapter
    {
        protected AdapterView(Context context) : base(context) { }

        public abstract T Adapter { get; set; }
    }

    /// <summary>Shows the selected item's view. ItemSelected is raised by SetSelection when someone listens,
    /// else (as the platform does for the first selection) after the next layout, through the UI queue.</summary>
    public partial class Spinner : AdapterView<ISpinnerAdapter>
    {
        ISpinnerAdapter adapter;
        int selected = InvalidPosition, notified = InvalidPosition;
        GravityFlags gravity = GravityFlags.CenterVertical | GravityFlags.Start;

        public Spinner(Context context) : base(context) { Init(); }
        /// <summary>
        /// The attribute set is not read, unlike the platform Spinner, which takes its prompt, mode
        /// and styling from it.
        /// </summary>
        public Spinner(Context context, IAttributeSet attrs) : base(context) { Init(); }

        void Init()
        {
            Clickable = Focusable = true;
            // The padding is fixed and leaves room on the right for the arrow drawn in OnDraw; the
            // platform takes the padding from the themed background.
            SetPadding(8, 8, 40, 8);
        }

        public string Prompt { get; set; }

        public override ISpinnerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old) old.DataSetChanged -= ShowSelection;
                adapter = value;
                if (adapter is BaseAdapter b) b.DataSetChanged += ShowSelection;
                selected = Count > 0 ? 0 : InvalidPosition;
                notified = InvalidPosition;
                ShowSelection();
            }
        }

        public int Count => adapter?.Count ?? 0;
        public int SelectedItemPosition => selected;
        public Java.Lang.Object SelectedItem => selected >= 0 && selected < Count ? adapter.GetItem(selected) : null;
        public Java.Lang.Object GetItemAtPosition(int position) => position >= 0 && position < Count ? adapter.GetItem(position) : null;

        public void SetGravity(GravityFlags gravity)
        {
            this.gravity = gravity;
        }

        public void SetSelection(int position)
        {
            if (position >= Count) return;
            selected = Math.Max(InvalidPosition, position);
            ShowSelection();
            if (HasItemSelectedHandlers) NotifySelection();
        }

        void ShowSelection()
        {
            if (selected >= Count) selected = Count - 1;
            RemoveAllViews();
            if (selected >= 0) AddView(adapter.GetView(selected, null, this));
        }

        void NotifySelection()
        {
            if (selected < 0 || selected == notified) return;
            notified = selected;
            RaiseItemSelected(GetChildAt(0), selected, adapter.GetItemId(selected));
        }

        internal override GravityFlags ChildGravity(View child) => gravity;

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            if (selected >= 0 && selected != notified) DeviceHost.Post(NotifySelection);
        }

        protected override void OnDraw(Canvas canvas)
        {
            // The arrow is drawn here as a gray triangle; the platform draws it as part of the
            // spinner's background drawable.
            var path = new Path();
            float cx = Width - 20, cy = Height / 2f;
            path.MoveTo(cx - 8, cy - 4);
            path.LineTo(cx + 8, cy - 4);
            path.LineTo(cx, cy + 6);
            path.Close();
            canvas.DrawPath(path, new Paint { AntiAlias = true, Color = Color.Gray });
        }

        internal override void DumpDetails(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(Prompt)) sb.Append(" prompt=\"").Append(Prompt).Append('"');
            sb.Append(" selected=").Append(selected);
            if (SelectedItem is Java.Lang.Object item) sb.Append(" \"").Append(item).Append('"');
            sb.Append(" of ").Append(Count);
        }
    }

    public interface IExpandableListAdapter : IDisposable
    {
        int GroupCount { get; }
        bool HasStableIds { get; }
        Java.Lang.Object GetChild(int groupPosition, int childPosition);
        long GetChildId(int groupPosition, int childPosition);
        int GetChildrenCount(int groupPosition);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        Java.Lang.Object GetGroup(int groupPosition);
        long GetGroupId(int groupPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        bool IsChildSelectable(int groupPosition, int childPosition);
    }

    public abstract partial class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract int GetChildrenCount(int groupPosition);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        internal event Action DataSetChanged;
        public void NotifyDataSetChanged() => DataSetChanged?.Invoke();
    }

    /// <summary>Group rows, each followed by its child rows when expanded, stacked and scrolled;
    /// a tap on a group row expands or collapses it.</summary>
    public partial class ExpandableListView : ViewGroup
    {
        IExpandableListAdapter adapter;
        readonly HashSet<int> expanded = new HashSet<int>();
        readonly List<(View view, int group, int child)> rows = new List<(View, int, int)>();
        View scrollTarget;

        public ExpandableListView(Context context) : base(context) { }
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override bool ScrollsVertically => true;

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            if (this.adapter is BaseExpandableListAdapter old) old.DataSetChanged -= Rebuild;
            this.adapter = adapter;
            if (adapter is BaseExpandableListAdapter b) b.DataSetChanged += Rebuild;
            expanded.Clear();
            Rebuild();
        }

        public bool ExpandGroup(int groupPosition)
        {
            if (adapter == null || groupPosition < 0 || groupPosition >= adapter.GroupCount || !expanded.Add(groupPosition)) return false;
            Rebuild();
            return true;
        }

        public bool CollapseGroup(int groupPosition)
        {
            if (!expanded.Remove(groupPosition)) return false;
            Rebuild();
            return true;
        }

        public void SetSelectedGroup(int groupPosition) => scrollTarget = rows.FirstOrDefault(r => r.group == groupPosition && r.child < 0).view;

        public bool SetSelectedChild(int groupPosition, int childPosition, bool shouldExpandGroup)
        {
            if (shouldExpandGroup) ExpandGroup(groupPosition);
            scrollTarget = rows.FirstOrDefault(r => r.group == groupPosition && r.child == childPosition).view;
            return scrollTarget != null;
        }

        void Rebuild()
        {
            RemoveAllViews();
            rows.Clear();
            if (adapter == null) return;
            for (int g = 0; g < adapter.GroupCount; g++)
            {
                bool open = expanded.Contains(g);
                rows.Add((adapter.GetGroupView(g, open, null, this), g, -1));
                if (!open) continue;
                int n = adapter.GetChildrenCount(g);
                for (int c = 0; c < n; c++) rows.Add((adapter.GetChildView(g, c, c == n - 1, null, this), g, c));
            }
            foreach (var r in rows) AddView(r.view, new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int total = 0;
            int ws = GetChildMeasureSpec(widthMeasureSpec, PaddingLeft + PaddingRight, LayoutParams.MatchParent);
            foreach (var c in Children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                c.Measure(ws, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                total += c.MeasuredHeight;
            }
            SetMeasuredDimension(ResolveSize(MeasureSpec.GetSize(ws) + PaddingLeft + PaddingRight, widthMeasureSpec),
                ResolveSize(total + PaddingTop + PaddingBottom, heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            int y = PaddingTop;
            foreach (var c in Children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                c.Layout(PaddingLeft, y, PaddingLeft + c.MeasuredWidth, y + c.MeasuredHeight);
                y += c.MeasuredHeight;
            }
            ScrollTo(0, scrollTarget?.Parent == this ? scrollTarget.Top - PaddingTop : ScrollY);
            scrollTarget = null;
        }

        internal override void OnTapInside(float x, float y)
        {
            foreach (var r in rows)
            {
                if (r.child >= 0 || y < r.view.Top || y >= r.view.Bottom) continue;
                // A tap only toggles the group. No group or child click listener gets to handle it
                // first, as it does on the platform ExpandableListView.
                if (!CollapseGroup(r.group)) ExpandGroup(r.group);
                return;
            }
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    /// <summary>Shown by printing "TOAST: text" on the device's output.</summary>
    public partial class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text) { this.text = text; }

        /// <summary>
        /// The context and duration are dropped; the platform shows the toast for a short or long
        /// time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => DeviceHost.Output("TOAST: " + text);
        /// <summary>
        /// Does nothing, since a printed line can't be taken back; the platform hides a shown
        /// toast.
        /// </summary>
        public void Cancel() { }
    }
}
