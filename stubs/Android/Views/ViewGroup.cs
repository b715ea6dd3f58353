// Stand-in of Android.Views.ViewGroup (Mono.Android): children, layout parameters, touch dispatch to
// the child under the finger (with interception and vertical drag-scrolling for scroll containers),
// drawing of the children, and a frame-style measure/layout that FrameLayout and others share.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;

namespace Android.Views
{
    public partial class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }
        }

        #region Children
        internal View[] Children { get { lock (children) return children.ToArray(); } }
        public int ChildCount { get { lock (children) return children.Count; } }
        public View GetChildAt(int index) { lock (children) return index >= 0 && index < children.Count ? children[index] : null; }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) => p;

        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());
        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
        public virtual void AddView(View child, int width, int height)
        {
            var p = GenerateDefaultLayoutParams();
            p.Width = width;
            p.Height = height;
            AddView(child, -1, p);
        }

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            // Android throws Java.Lang.IllegalStateException here, while this stub throws
            // InvalidOperationException.
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = GenerateLayoutParams(@params);
            lock (children)
            {
                if (index < 0 || index > children.Count) children.Add(child);
                else children.Insert(index, child);
            }
            // Unlike Android, adding a child here requests no new layout and no redraw of the
            // group.
            child.Parent = this;
        }

        public virtual void RemoveView(View view)
        {
            bool removed;
            lock (children) removed = children.Remove(view);
            if (removed) Detach(view);
        }

        public virtual void RemoveAllViews()
        {
            foreach (var c in Children) RemoveView(c);
        }

        void Detach(View view)
        {
            view.Parent = null;
            if (touchTarget == view) touchTarget = null;
        }

        public virtual void BringChildToFront(View child)
        {
            lock (children)
            {
                if (!children.Remove(child)) return;
                children.Add(child);
            }
        }

        public override View FindViewById(int id)
        {
            if (base.FindViewById(id) is View v) return v;
            foreach (var c in Children)
                if (c.FindViewById(id) is View found) return found;
            return null;
        }
        #endregion

        #region Measure and layout
        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            var mode = MeasureSpec.GetMode(spec);
            int size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            if (childDimension >= 0) return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            if (mode == MeasureSpecMode.Unspecified) return MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            if (childDimension == LayoutParams.MatchParent) return MeasureSpec.MakeMeasureSpec(size, mode);
            return MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.AtMost);
        }

        internal static void Margins(View child, out int l, out int t, out int r, out int b)
        {
            var m = child.LayoutParameters as MarginLayoutParams;
            l = m?.LeftMargin ?? 0; t = m?.TopMargin ?? 0; r = m?.RightMargin ?? 0; b = m?.BottomMargin ?? 0;
        }

        /// <summary>True for containers whose content scrolls vertically (measured unbounded in height).</summary>
        internal virtual bool ScrollsVertically => false;

        protected void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
        {
            var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
            Margins(child, out int l, out int t, out int r, out int b);
            int ws = GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight + l + r + widthUsed, lp.Width);
            // Android's ViewGroup.measureChildWithMargins has no such branch; ScrollView overrides
            // it to measure its child unbounded in height. Here any group with ScrollsVertically
            // measures a wrap-content or match-parent height unbounded.
            int hs = ScrollsVertically && lp.Height < 0
                ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified)
                : GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom + t + b + heightUsed, lp.Height);
            child.Measure(ws, hs);
        }

        // Frame measure: each child on its own, the group as large as the largest child.
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int maxW = 0, maxH = 0;
            var list = Children;
            foreach (var c in list)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                MeasureChildWithMargins(c, widthMeasureSpec, 0, heightMeasureSpec, 0);
                Margins(c, out int l, out int t, out int r, out int b);
                maxW = Math.Max(maxW, c.MeasuredWidth + l + r);
                maxH = Math.Max(maxH, c.MeasuredHeight + t + b);
            }
            SetMeasuredDimension(ResolveSize(maxW + PaddingLeft + PaddingRight, widthMeasureSpec),
                ResolveSize(maxH + PaddingTop + PaddingBottom, heightMeasureSpec));
            int exactW = MeasureSpec.MakeMeasureSpec(MeasuredWidth, MeasureSpecMode.Exactly);
            int exactH = MeasureSpec.MakeMeasureSpec(MeasuredHeight, MeasureSpecMode.Exactly);
            foreach (var c in list)
            {
                var lp = c.LayoutParameters;
                if (c.Visibility != ViewStates.Gone && lp != null && (lp.Width == LayoutParams.MatchParent || (lp.Height == LayoutParams.MatchParent && !ScrollsVertically)))
                    MeasureChildWithMargins(c, exactW, 0, ScrollsVertically ? heightMeasureSpec : exactH, 0);
            }
        }

        /// <summary>
        /// Android's ViewGroup is abstract, with an abstract onLayout and View's default onMeasure.
        /// This stub gives every group the frame-style measure above and this layout, so a subclass
        /// that overrides neither acts like a FrameLayout.
        /// </summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            foreach (var c in Children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                Margins(c, out int l, out int t, out int r, out int b);
                var g = ChildGravity(c);
                int x = Place(g, true, PaddingLeft + l, Width - PaddingRight - r, c.MeasuredWidth);
                int y = Place(g, false, PaddingTop + t, ScrollsVertically ? int.MaxValue : Height - PaddingBottom - b, c.MeasuredHeight);
                c.Layout(x, y, x + c.MeasuredWidth, y + c.MeasuredHeight);
            }
        }

        internal virtual GravityFlags ChildGravity(View child) => GravityFlags.NoGravity;

        /// <summary>Start of a box of the given size placed by gravity between start and end on one axis.</summary>
        internal static int Place(GravityFlags gravity, bool horizontal, int start, int end, int size)
        {
            int axis = horizontal ? (int)gravity & 7 : ((int)gravity >> 4) & 7;
            if (end == int.MaxValue || axis == 0 || axis == 3 || axis == 7) return start;
            if (axis == 1) return start + (end - start - size) / 2;
            return end - size;
        }

        int ScrollRange
        {
            get
            {
                int bottom = 0;
                foreach (var c in Children)
                {
                    Margins(c, out _, out _, out _, out int b);
                    if (c.Visibility != ViewStates.Gone) bottom = Math.Max(bottom, c.Bottom + b);
                }
                return Math.Max(0, bottom + PaddingBottom - Height);
            }
        }

        public override void ScrollTo(int x, int y)
        {
            // Android's View.scrollTo does not clamp; only ScrollView keeps the scroll within its
            // range. Here every group with ScrollsVertically clamps y to 0..ScrollRange, and x is
            // never clamped.
            if (ScrollsVertically) y = Math.Max(0, Math.Min(y, ScrollRange));
            base.ScrollTo(x, y);
        }
        #endregion

        #region Drawing
        protected override void DispatchDraw(Canvas canvas)
        {
            var sk = canvas.SkCanvas;
            int save = sk.Save();
            sk.Translate(-ScrollX, -ScrollY);
            foreach (var c in Children) c.DrawPlaced(canvas);
            sk.RestoreToCount(save);
        }
        #endregion

        #region Touch
        View touchTarget;
        float dragDownY, dragLastY;
        bool dragging;

        public virtual bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Android's base onInterceptTouchEvent returns false for touch. The vertical-drag
            // interception below is ScrollView behaviour, which this stub gives to every group
            // with ScrollsVertically.
            if (!ScrollsVertically) return false;
            if (ev.ActionMasked == MotionEventActions.Down)
            {
                dragDownY = dragLastY = ev.GetY();
                dragging = false;
            }
            else if (ev.ActionMasked == MotionEventActions.Move && Math.Abs(ev.GetY() - dragDownY) > TouchSlop)
                dragging = true;
            return dragging;
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            var action = ev.ActionMasked;
            if (action == MotionEventActions.Down) touchTarget = null;
            bool intercepted = action == MotionEventActions.Down || touchTarget != null ? OnInterceptTouchEvent(ev) : true;
            if (!intercepted)
            {
                if (action == MotionEventActions.Down)
                {
                    var list = Children;
                    for (int i = list.Length - 1; i >= 0; i--)
                    {
                        var c = list[i];
                        if (c.Visibility != ViewStates.Visible || !Contains(c, ev) || !DispatchToChild(c, ev)) continue;
                        touchTarget = c;
                        return true;
                    }
                }
                else if (touchTarget != null)
                {
                    var target = touchTarget;
                    if (action == MotionEventActions.Up || action == MotionEventActions.Cancel) touchTarget = null;
                    return DispatchToChild(target, ev);
                }
            }
            else if (touchTarget != null)
            {
                var cancel = MotionEvent.Obtain(ev);
                cancel.Action = MotionEventActions.Cancel;
                DispatchToChild(touchTarget, cancel);
                touchTarget = null;
            }
            return base.DispatchTouchEvent(ev);
        }

        bool Contains(View c, MotionEvent ev)
        {
            var p = c.MapFromParent(ev.GetX() + ScrollX, ev.GetY() + ScrollY);
            return p.X >= 0 && p.Y >= 0 && p.X < c.Width && p.Y < c.Height;
        }

        bool DispatchToChild(View c, MotionEvent ev)
        {
            var p = c.MapFromParent(ev.GetX() + ScrollX, ev.GetY() + ScrollY);
            var local = MotionEvent.Obtain(ev);
            local.SetLocation(p.X, p.Y);
            return c.DispatchTouchEvent(local);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!ScrollsVertically) return base.OnTouchEvent(e);
            float y = e.GetY();
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    dragDownY = dragLastY = y;
                    dragging = false;
                    break;
                case MotionEventActions.Move:
                    if (!dragging && Math.Abs(y - dragDownY) > TouchSlop) dragging = true;
                    if (dragging) ScrollBy(0, (int)(dragLastY - y));
                    dragLastY = y;
                    break;
                case MotionEventActions.Up:
                    if (!dragging) OnTapInside(e.GetX() + ScrollX, y + ScrollY);
                    dragging = false;
                    break;
            }
            return true;
        }

        /// <summary>A tap on a scroll container that no child took, in content coordinates.</summary>
        internal virtual void OnTapInside(float x, float y) { }

        internal override View HitChild(float x, float y)
        {
            var list = Children;
            for (int i = list.Length - 1; i >= 0; i--)
                if (list[i].FindViewAt(x + ScrollX, y + ScrollY) is View v) return v;
            return this;
        }
        #endregion
    }
}
