/*
 * Base class for dashboard items placed on a grid. It stores the data, grid and switch handlers
 * given to Setup, and caches the item's screen rectangle, which the grid controller computes from
 * the grid position and size. Subclasses override the drawing, move, click and color hooks. The
 * base class darkens the item in PostDraw when Shade is set and queues a radial background shadow
 * onto a static layer. Protected helpers build TextView, EditText and divider views for settings
 * layouts.
 */
using Android.Text;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using static Android.Graphics.EmbossMaskFilter;

namespace TalreRo
{
	public class GUIItemBase
	{
		protected RealtimeDataHandler rtDataHandler;
		protected GUIGridController gridController;
		protected SwitchHandler switchHandler;

		/// <summary>
		/// True only when the item spans more grid rows than columns. For example, size X=1, Y=2 is
		/// vertical, while a square 2x2 item is not.
		/// </summary>
		public bool IsVertical
		{
			get
			{
				if (gridSize == null)
				{
					return false;
				}

				return gridSize.Y > gridSize.X;
			}
		}
		private Android.Graphics.Paint PaintShade = new Android.Graphics.Paint();
		private Android.Graphics.Paint ShadowPaint = new Android.Graphics.Paint()
		{
			AntiAlias = true,
			Dither = true,
		};

		public bool Shade = false;
		public bool BackgroundShadow = false;
		public string CustomUnit = string.Empty;
		public bool DrawBorder = true;

		protected const string MAP = "MAP";
		protected const string Bar = "Bar";
		protected const string Boost = "Boost";
		public int ItemIndex;
		private GridSize previusSize = null;
		public GridPos _gridPos;
		public GridSize _gridSize;
		/// <summary>
		/// The gridPos and gridSize setters call RecalcRect, but gridController is still null here,
		/// so gridRect stays empty until Setup runs. An alpha of 160 out of 255 makes the shade a
		/// partly transparent black.
		/// </summary>
		public GUIItemBase()
		{
			gridPos = new GridPos();
			gridSize = new GridSize();
			gridSize.X = 1;
			gridSize.Y = 1;
			PaintShade.Color = Android.Graphics.Color.Black;
			PaintShade.Alpha = 160;
		}

		/// <summary>
		/// Must run before the item is drawn: it stores the handlers and replaces the empty
		/// rectangle left by the constructor with a real grid rectangle.
		/// </summary>
		public void Setup(RealtimeDataHandler _rtDataHandler,
			GUIGridController _gridController, SwitchHandler _switchHandler)
		{
			rtDataHandler = _rtDataHandler;
			gridController = _gridController;
			switchHandler = _switchHandler;
			RecalcRect();
		}

		/// <summary>
		/// Reads the realtime data entry at ItemIndex, so ItemIndex must be a valid index for
		/// rtDataHandler.
		/// </summary>
		protected string GetNameString()
		{
			return rtDataHandler[ItemIndex].ShortName;
		}
		public Android.Graphics.RectF gridRect;
		public virtual void OnMove()
		{

		}

		private Android.Graphics.RectF shadeRect = new Android.Graphics.RectF();
		public virtual void Draw(Android.Graphics.Canvas canvas)
		{

		}

		public virtual void ChangeAlpha(int alpha)
		{

		}
		public virtual void SetColors()
		{

		}

		public virtual void HandleClick()
		{

		}

		/// <summary>
		/// Called after Draw. When Shade is set, it covers the item rectangle, inset by one pixel
		/// on each side, with the translucent black paint.
		/// </summary>
		public void PostDraw(Android.Graphics.Canvas canvas)
		{
			if (Shade)
			{
				shadeRect.Set(GetItemRect());
				shadeRect.Inset(1f, 1f);
				canvas.DrawRect(shadeRect, PaintShade);
			}
		}

		/// <summary>
		/// Computes the rectangle lazily, so an item whose rectangle was empty at RecalcRect time
		/// gets a real one on first use.
		/// </summary>
		public Android.Graphics.RectF GetItemRect()
		{
			if (gridRect.IsEmpty)
			{
				gridRect = gridController.GetGridRects(gridPos, gridSize);
			}

			return gridRect;
		}
		/// <summary>
		/// With no controller yet, it stores an empty RectF, which GetItemRect treats as a signal
		/// to retry.
		/// </summary>
		public void RecalcRect()
		{
			gridRect = gridController == null ? new Android.Graphics.RectF() : gridController.GetGridRects(gridPos, gridSize);
		}

		/// <summary>
		/// Assigning a new position or size recomputes gridRect immediately; changing X or Y on the
		/// existing object does not.
		/// </summary>
		public GridPos gridPos
		{
			get
			{
				return _gridPos;
			}
			set
			{
				_gridPos = value;
				RecalcRect();
			}
		}
		public GridSize gridSize
		{
			get
			{
				return _gridSize;

			}
			set
			{
				_gridSize = value;
				RecalcRect();
			}
		}



		/// <summary>
		/// Creates the TextView on the shared activity and returns it, so the caller can update the
		/// text later.
		/// </summary>
		protected Android.Widget.TextView AddItemTextToLayout(ref LinearLayout layout, string text)
		{
			var txt = new TextView(Activity1.act);
			txt.Text = text;
			layout.AddView(txt);
			return txt;
		}
		protected Android.Widget.TextView GetText(string text)
		{
			var txt = new TextView(Activity1.act);
			txt.Text = text;
			return txt;
		}
		protected void AddTitleTextToLayout(ref Android.Widget.LinearLayout layout, string text)
		{
			var txt = new TextView(Activity1.act);
			txt.Text = text;
			txt.SetTextSize(Android.Util.ComplexUnitType.Sp, 20);
			layout.AddView(txt);
		}

		protected Android.Widget.TextView GetTitleText(string text)
		{
			var txt = new TextView(Activity1.act);
			txt.Text = text;
			txt.SetTextSize(Android.Util.ComplexUnitType.Sp, 20);
			return txt;
		}
		/// <summary>
		/// Adds edit field that allows user to edit the string
		/// </summary>
		/// <param name="hint">Shows edit field hint</param>
		protected EditText addValueEditor(string name, LinearLayout layout, MainView mainView, object value, bool isNumber = true, LinearLayout.LayoutParams param = null, string hint = "")
		{
			// With isNumber, the keyboard accepts decimal numbers only. A null value shows an
			// empty field.
			Android.Widget.EditText editText = new EditText(mainView.act);
			if (isNumber)
			{
				editText.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
			}
			editText.Text = value != null ? value.ToString() : "";

			if (param != null)
			{
				editText.LayoutParameters = param;
			}

			if (!string.IsNullOrEmpty(hint))
			{
				editText.Hint = hint;
			}

			layout.AddView(editText);
			return editText;
		}
		protected void AddVerticallLine(Android.Widget.LinearLayout layout, MainView mainView)
		{
			// A 2 px wide gray view that fills the layout's height, with 10 px top and bottom
			// margins, acting as a divider between side-by-side views.
			Android.Views.View lineView = new View(mainView.act);
			lineView.LayoutParameters = new LinearLayout.LayoutParams(2, LinearLayout.LayoutParams.MatchParent)
			{
				TopMargin = 10,
				BottomMargin = 10
			};
			lineView.SetBackgroundColor(Android.Graphics.Color.Gray);
			layout.AddView(lineView);
		}

		/// <summary>
		/// Drawns shadow for displayed items
		/// </summary>
		internal void DrawShadow(List<DrawableObject> StaticLayer)
		{
			if (BackgroundShadow)
			{
				shadeRect.Set(GetItemRect());
				shadeRect.Inset(1, 1);
				// The height of one gauge is used as radius size. This is done so than the circle get's smaller when empty space increases.
				float radius = shadeRect.Height() * 0.62f;
				Android.Graphics.RadialGradient RadGradient = new Android.Graphics.RadialGradient(shadeRect.CenterX(), shadeRect.CenterY(), radius, new int[]
				{ (int)GlobalVars.DashColorSettings.ShadowColor, (int)Android.Graphics.Color.Transparent }, null, Android.Graphics.Shader.TileMode.Clamp);

				ShadowPaint.ClearShadowLayer();
				ShadowPaint.SetShader(RadGradient);
				StaticLayer.Add(new DrawableObject((canvas) =>
				{
					canvas.DrawCircle(shadeRect.CenterX(), shadeRect.CenterY(), radius, ShadowPaint);
				}, -1));
			}
		}

		/// <summary>
		/// Overrides can add their own static drawables. The base version only queues the shadow.
		/// </summary>
		public virtual void SetStaticDrawing(List<DrawableObject> StaticLayer)
		{
			DrawShadow(StaticLayer);
		}
	}

	/// <summary>
	/// Pairs a display name with a NeedleType. ToString returns Name, so anything that renders the
	/// object as text shows the name.
	/// </summary>
	public class NeedleTypeClass
	{
		public string Name { get; set; }
		public NeedleType Type { get; set; }

		public NeedleTypeClass(string name, NeedleType type)
		{
			Name = name;
			Type = type;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
