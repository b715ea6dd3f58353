// Stand-in of the Android.Widget layouts (Mono.Android): FrameLayout (children by gravity),
// LinearLayout (stacked, with weights), ScrollView (drag to scroll), RelativeLayout (children at the
// top left), GridLayout (rows and columns by spec, weighted) and RadioGroup.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

            public GravityFlags Gravity { get; set; }
        }

        public GravityFlags ForegroundGravity { get; private set; }
        /// <summary>
        /// The value is only stored; no foreground drawable is drawn, so it has no effect here,
        /// unlike the platform, where it places the foreground.
        /// </summary>
        public void SetForegroundGravity(GravityFlags gravity) => ForegroundGravity = gravity;

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p);
        internal override GravityFlags ChildGravity(View child) => (child.LayoutParameters as LayoutParams)?.Gravity ?? GravityFlags.NoGravity;
    }

    public partial class ScrollView : FrameLayout
    {
        bool scrollToEnd;

        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override bool ScrollsVertically => true;

        /// <summary>Scrolls to the top or the bottom; the bottom is found again after the next layout.</summary>
        public bool FullScroll(FocusSearchDirection direction)
        {
            scrollToEnd = direction == FocusSearchDirection.Down;
            // Jumps at once, without the smooth scroll or the focus move that the platform
            // ScrollView performs.
            ScrollTo(ScrollX, scrollToEnd ? int.MaxValue : 0);
            return true;
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            ScrollTo(ScrollX, scrollToEnd ? int.MaxValue : ScrollY);
            scrollToEnd = false;
        }
    }

    public partial class RelativeLayout : ViewGroup
    {
        /// <summary>
        /// No layout rules are kept or applied; the platform RelativeLayout places each child by
        /// rules relative to the parent and its siblings.
        /// </summary>
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class LinearLayout : ViewGroup
    {
        GravityFlags gravity = GravityFlags.Top | GravityFlags.Start;
        int totalLength;

        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        public void SetGravity(GravityFlags gravity) => this.gravity = gravity;

        bool Vertical => Orientation == Orientation.Vertical;

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            new LayoutParams(Vertical ? LayoutParams.MatchParent : LayoutParams.WrapContent, LayoutParams.WrapContent);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p);

        // Children one after another on the main axis; space left over goes to the weighted ones.
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // There is no WeightSum, baseline alignment or divider support, all of which the
            // platform LinearLayout has; weights share the leftover space over their own total.
            bool v = Vertical;
            int mainSpec = v ? heightMeasureSpec : widthMeasureSpec, crossSpec = v ? widthMeasureSpec : heightMeasureSpec;
            int mainPad = v ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight;
            int crossPad = v ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom;
            bool exactMain = MeasureSpec.GetMode(mainSpec) == MeasureSpecMode.Exactly;
            var list = Children.Where(c => c.Visibility != ViewStates.Gone).ToArray();
            int total = 0, maxCross = 0;
            float totalWeight = 0;

            void MeasureOne(View c, int mainChildSpec)
            {
                var lp = c.LayoutParameters;
                Margins(c, out int l, out int t, out int r, out int b);
                int cs = GetChildMeasureSpec(crossSpec, crossPad + (v ? l + r : t + b), v ? lp.Width : lp.Height);
                c.Measure(v ? cs : mainChildSpec, v ? mainChildSpec : cs);
                maxCross = Math.Max(maxCross, (v ? c.MeasuredWidth : c.MeasuredHeight) + (v ? l + r : t + b));
            }

            foreach (var c in list)
            {
                var lp = c.LayoutParameters;
                Margins(c, out int l, out int t, out int r, out int b);
                int margin = v ? t + b : l + r;
                float weight = (lp as LayoutParams)?.Weight ?? 0;
                totalWeight += weight;
                total += margin;
                int mainLp = v ? lp.Height : lp.Width;
                if (weight > 0 && mainLp == 0)
                {
                    if (exactMain) continue;
                    mainLp = LayoutParams.WrapContent;
                }
                MeasureOne(c, GetChildMeasureSpec(mainSpec, mainPad + total, mainLp));
                total += v ? c.MeasuredHeight : c.MeasuredWidth;
            }

            int mainSize = ResolveSize(total + mainPad, mainSpec);
            int remaining = mainSize - mainPad - total;
            if (totalWeight > 0 && remaining != 0 && MeasureSpec.GetMode(mainSpec) != MeasureSpecMode.Unspecified)
            {
                foreach (var c in list)
                {
                    var lp = c.LayoutParameters;
                    float weight = (lp as LayoutParams)?.Weight ?? 0;
                    if (weight <= 0) continue;
                    int share = (int)(remaining * weight / totalWeight);
                    remaining -= share;
                    totalWeight -= weight;
                    bool skipped = exactMain && (v ? lp.Height : lp.Width) == 0;
                    int size = Math.Max(0, (skipped ? 0 : v ? c.MeasuredHeight : c.MeasuredWidth) + share);
                    total += size - (skipped ? 0 : v ? c.MeasuredHeight : c.MeasuredWidth);
                    MeasureOne(c, MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly));
                }
            }
            totalLength = total;

            int crossSize = ResolveSize(maxCross + crossPad, crossSpec);
            SetMeasuredDimension(v ? crossSize : mainSize, v ? mainSize : crossSize);
            if (MeasureSpec.GetMode(crossSpec) == MeasureSpecMode.Exactly) return;
            crossSpec = MeasureSpec.MakeMeasureSpec(crossSize, MeasureSpecMode.Exactly);
            foreach (var c in list)
                if ((v ? c.LayoutParameters.Width : c.LayoutParameters.Height) == LayoutParams.MatchParent)
                    MeasureOne(c, MeasureSpec.MakeMeasureSpec(v ? c.MeasuredHeight : c.MeasuredWidth, MeasureSpecMode.Exactly));
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            bool v = Vertical;
            int pos = v ? Place(gravity, false, PaddingTop, Height - PaddingBottom, totalLength)
                        : Place(gravity, true, PaddingLeft, Width - PaddingRight, totalLength);
            foreach (var c in Children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                Margins(c, out int l, out int t, out int r, out int b);
                var g = (c.LayoutParameters as LayoutParams)?.Gravity ?? GravityFlags.NoGravity;
                if (g == GravityFlags.NoGravity) g = gravity;
                int w = c.MeasuredWidth, h = c.MeasuredHeight;
                if (v)
                {
                    int x = Place(g, true, PaddingLeft + l, Width - PaddingRight - r, w);
                    c.Layout(x, pos + t, x + w, pos + t + h);
                    pos += t + h + b;
                }
                else
                {
                    int y = Place(g, false, PaddingTop + t, Height - PaddingBottom - b, h);
                    c.Layout(pos + l, y, pos + l + w, y + h);
                    pos += l + w + r;
                }
            }
        }
    }

    public partial class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { Orientation = Orientation.Vertical; }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Vertical; }

        /// <summary>
        /// Only unchecks the other buttons. No CheckedChange event is raised and no checked id is
        /// kept, although the platform RadioGroup has both.
        /// </summary>
        internal void OnChildChecked(RadioButton checkedButton)
        {
            foreach (var c in Children)
                if (c is RadioButton rb && rb != checkedButton) rb.Checked = false;
        }
    }

    public partial class GridLayout : ViewGroup
    {
        /// <summary>
        /// No Orientation, UseDefaultMargins or AlignmentMode is kept. The platform's default
        /// horizontal orientation also fills cells row by row, as PlaceCells does.
        /// </summary>
        public GridLayout(Context context) : base(context) { }
        public GridLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int RowCount { get; set; }
        public int ColumnCount { get; set; }

        public partial class Spec : Java.Lang.Object
        {
            internal Spec(int start, int size, float weight) { Start = start; Size = Math.Max(1, size); Weight = weight; }
            internal int Start { get; }
            internal int Size { get; }
            internal float Weight { get; }
        }

        public static Spec InvokeSpec(int start) => new Spec(start, 1, 0);
        public static Spec InvokeSpec(int start, int size, float weight) => new Spec(start, size, weight);

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams() : base(WrapContent, WrapContent) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

            public Spec RowSpec { get; set; }
            public Spec ColumnSpec { get; set; }
            internal GravityFlags Gravity { get; private set; }
            public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams();
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p);

        sealed class Cell
        {
            public View View;
            public int Row, Col, RowSpan, ColSpan;
        }

        List<Cell> cells = new List<Cell>();
        int[] colSizes = new int[0], rowSizes = new int[0];

        // Cells by spec; children without a spec take the next free cell, row by row.
        List<Cell> PlaceCells()
        {
            var result = new List<Cell>();
            var taken = new HashSet<(int, int)>();
            int cols = Math.Max(1, ColumnCount), cursor = 0;
            foreach (var c in Children.Where(c => c.Visibility != ViewStates.Gone))
            {
                var lp = c.LayoutParameters as LayoutParams;
                var cell = new Cell { View = c, RowSpan = lp?.RowSpec?.Size ?? 1, ColSpan = lp?.ColumnSpec?.Size ?? 1 };
                if (lp?.RowSpec != null && lp.ColumnSpec != null) { cell.Row = lp.RowSpec.Start; cell.Col = lp.ColumnSpec.Start; }
                else
                {
                    while (taken.Contains((cursor / cols, cursor % cols))) cursor++;
                    cell.Row = lp?.RowSpec?.Start ?? cursor / cols;
                    cell.Col = lp?.ColumnSpec?.Start ?? cursor % cols;
                }
                for (int r = 0; r < cell.RowSpan; r++)
                    for (int k = 0; k < cell.ColSpan; k++) taken.Add((cell.Row + r, cell.Col + k));
                result.Add(cell);
            }
            return result;
        }

        static void Distribute(int[] sizes, float[] weights, int total)
        {
            float sum = weights.Sum();
            int extra = total - sizes.Sum();
            if (sum <= 0 || extra <= 0) return;
            for (int i = 0; i < sizes.Length; i++)
            {
                int share = (int)(extra * weights[i] / sum);
                sizes[i] += share;
                extra -= share;
                sum -= weights[i];
            }
        }

        static int Span(int[] sizes, int start, int count) => sizes.Skip(start).Take(count).Sum();

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            cells = PlaceCells();
            int cols = Math.Max(ColumnCount, cells.Select(c => c.Col + c.ColSpan).DefaultIfEmpty(0).Max());
            int rows = Math.Max(RowCount, cells.Select(c => c.Row + c.RowSpan).DefaultIfEmpty(0).Max());
            colSizes = new int[cols];
            rowSizes = new int[rows];
            var colWeights = new float[cols];
            var rowWeights = new float[rows];
            int padW = PaddingLeft + PaddingRight, padH = PaddingTop + PaddingBottom;

            foreach (var cell in cells)
            {
                var lp = cell.View.LayoutParameters as LayoutParams;
                Margins(cell.View, out int l, out int t, out int r, out int b);
                int w = cell.View.LayoutParameters.Width;
                int natural = w > 0 ? w : w == 0 ? 0 : MeasureWrapped(cell.View, widthMeasureSpec, padW + l + r);
                if (cell.ColSpan == 1) colSizes[cell.Col] = Math.Max(colSizes[cell.Col], natural + l + r);
                for (int k = 0; k < cell.ColSpan; k++) colWeights[cell.Col + k] = Math.Max(colWeights[cell.Col + k], (lp?.ColumnSpec?.Weight ?? 0) / cell.ColSpan);
                for (int k = 0; k < cell.RowSpan; k++) rowWeights[cell.Row + k] = Math.Max(rowWeights[cell.Row + k], (lp?.RowSpec?.Weight ?? 0) / cell.RowSpan);
            }
            int width = ResolveSize(colSizes.Sum() + padW, widthMeasureSpec);
            if (MeasureSpec.GetMode(widthMeasureSpec) != MeasureSpecMode.Unspecified) Distribute(colSizes, colWeights, width - padW);

            foreach (var cell in cells)
            {
                var lp = cell.View.LayoutParameters;
                Margins(cell.View, out int l, out int t, out int r, out int b);
                int cellW = Math.Max(0, Span(colSizes, cell.Col, cell.ColSpan) - l - r);
                bool fill = lp.Width == 0 || lp.Width == LayoutParams.MatchParent;
                int ws = lp.Width > 0 ? MeasureSpec.MakeMeasureSpec(lp.Width, MeasureSpecMode.Exactly)
                    : MeasureSpec.MakeMeasureSpec(cellW, fill ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);
                cell.View.Measure(ws, lp.Height >= 0 ? MeasureSpec.MakeMeasureSpec(lp.Height, MeasureSpecMode.Exactly) : MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                int need = cell.View.MeasuredHeight + t + b;
                int last = cell.Row + cell.RowSpan - 1;
                rowSizes[last] = Math.Max(rowSizes[last], need - Span(rowSizes, cell.Row, cell.RowSpan - 1));
            }
            int height = ResolveSize(rowSizes.Sum() + padH, heightMeasureSpec);
            if (MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Exactly) Distribute(rowSizes, rowWeights, height - padH);
            SetMeasuredDimension(width, height);
        }

        static int MeasureWrapped(View child, int parentWidthSpec, int used)
        {
            child.Measure(GetChildMeasureSpec(parentWidthSpec, used, LayoutParams.WrapContent), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            return child.MeasuredWidth;
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            foreach (var cell in cells)
            {
                var g = (cell.View.LayoutParameters as LayoutParams)?.Gravity ?? GravityFlags.NoGravity;
                Margins(cell.View, out int l, out int t, out int r, out int b);
                int x0 = PaddingLeft + Span(colSizes, 0, cell.Col) + l, y0 = PaddingTop + Span(rowSizes, 0, cell.Row) + t;
                int x1 = PaddingLeft + Span(colSizes, 0, cell.Col + cell.ColSpan) - r, y1 = PaddingTop + Span(rowSizes, 0, cell.Row + cell.RowSpan) - b;
                int w = cell.View.MeasuredWidth, h = cell.View.MeasuredHeight;
                int x = Place(g, true, x0, x1, w), y = Place(g, false, y0, y1, h);
                cell.View.Layout(x, y, x + w, y + h);
            }
        }
    }
}
