/*
 * Stateless numeric helpers: rectangle centre extensions, clamping, two-point linear
 * interpolation, and 1-D and 2-D table lookups. Each method works only on its arguments; the table
 * routines take parallel arrays and return or clamp to edge values rather than extrapolate.
 */
using System.Drawing;

namespace FenleLin.Misc
{
	static public class MiscStatic
	{
		/// <summary>
		/// Integer division truncates, so Left 0 with Width 5 gives 2.
		/// </summary>
		public static int CenterX(this Rectangle rect)
		{
			return rect.Left + rect.Width / 2;
		}
		public static int CenterY(this Rectangle rect)
		{
			return rect.Top + rect.Height / 2;
		}
		public static Point Center(this Rectangle rect)
		{
			return new Point(rect.CenterX(), rect.CenterY());
		}
		public static float CenterX(this RectangleF rect)
		{
			return rect.Left + rect.Width / 2;
		}
		public static float CenterY(this RectangleF rect)
		{
			return rect.Top + rect.Height / 2;
		}
		public static PointF Center(this RectangleF rect)
		{
			return new PointF(rect.CenterX(), rect.CenterY());
		}

		/// <summary>
		/// Exact double equality is used, so only scales equal to these literals match; any other
		/// value, such as 1 or 0.5, gives 0 decimals.
		/// </summary>
		public static int GetDecimalsFromScale(double scale)
		{
			if (scale == 0.1)
			{
				return 1;
			}
			else if (scale == 0.01)
			{
				return 2;
			}
			else if (scale == 0.001)
			{
				return 3;
			}
			return 0; //default
		}

		/// <summary>
		/// Max is tested first, so if min exceeds max a value above max still returns max.
		/// </summary>
		public static int limitRange(int val, int min, int max)
		{
			if (val > max)
			{
				return max;
			}
			else if (min > val)
			{
				return min;
			}
			return val;
		}

		public static double limitRange(double val, double min, double max)
		{
			if (val > max)
			{
				return max;
			}
			else if (min > val)
			{
				return min;
			}
			return val;
		}

		/// <summary>
		/// Not clamped: x 15 with points (0,0) and (10,100) extrapolates to 150. Equal x
		/// coordinates return yp1 rather than divide by zero.
		/// </summary>
		public static double interp_2point(double x, double xp1, double yp1, double xp2, double yp2)
		{
			if (xp1 == xp2)
			{
				return yp1;
			}
			else
			{
				return ((yp2 - yp1) * (x - xp1)) / (xp2 - xp1) + yp1;
			}
		}
		//http://digital.ni.com/public.nsf/allkb/AE7EE35595AC50DB862565D8004F035C  2017-12-11
		//x_table and z_table must have same number of values!
		//x_tables are sorted by index 0=lowest
		public static double interpTable_1Ds16(double xVal, double[] x_table, double[] z_table)
		{
			// The tables must be parallel with at least two entries. A last x at least the first
			// takes the ascending branch; otherwise the descending branch reads both tables
			// through mirrored indices SearchLength-1-i, so the same ascending search applies.
			int index;
			double y, x;
			int SearchLength = x_table.Length;
			double Output;

			//Check for extrapolation
			if (x_table[SearchLength - 1] >= x_table[0])
			{
				if (xVal > x_table[SearchLength - 1])
				{
					return z_table[SearchLength - 1];
				}
				else if (xVal < x_table[0])
				{
					return z_table[0];
				}

				// Scans down from the second-to-last entry for the first point below xVal, which
				// starts segment [index, index+1]; if xVal equals x_table[0], index ends at -1 and
				// is reset to 0.
				index = SearchLength - 2;
				for (; index > -1; index--)
				{
					if (xVal > x_table[index])
					{
						break;
					}
				}
				index = SearchLength - 2;
				for (; index > -1; index--)
				{
					if (xVal > x_table[index])
					{
						break;
					}
				}

				if (index < 0)
				{
					index = 0;
				}

				// The fraction is kept scaled by 1024 and divided out below. Example: x {0,10,20},
				// z {0,100,50}, xVal 15 gives index 1, y 512, falling z, so 100 - 512*50/1024 =
				// 75. A zero-width segment leaves y 0, giving z_table[index].
				y = x_table[index + 1] - x_table[index];
				if (y != 0)
				{
					x = xVal - x_table[index];
					x = 1024 * x;
					y = x / y;
				}

				if (z_table[index + 1] >= z_table[index])
				{
					Output = z_table[index] + (y * (z_table[index + 1] - z_table[index])) / 1024;
				}
				else
				{
					Output = z_table[index] - (y * (z_table[index] - z_table[index + 1])) / 1024;
				}
			}
			else
			{
				// Mirrored index 0 holds the largest x here, so values above it return z_table[0].
				if (xVal > x_table[SearchLength - 1 - (SearchLength - 1)])
				{
					return z_table[SearchLength - 1 - (SearchLength - 1)];
				}
				else if (xVal < x_table[SearchLength - 1])
				{
					return z_table[SearchLength - 1];
				}

				index = SearchLength - 2;
				for (; index > -1; index--)
				{
					if (xVal > x_table[SearchLength -1 - index])
					{
						break;
					}
				}
				index = SearchLength - 2;
				for (; index > -1; index--)
				{
					if (xVal > x_table[SearchLength - 1 - index])
					{
						break;
					}
				}

				if (index < 0)
				{
					index = 0;
				}

				y = x_table[SearchLength - 1 - (index + 1)] - x_table[SearchLength - 1 - index];
				if (y != 0)
				{
					x = xVal - x_table[SearchLength - 1 - index];
					x = 1024 * x;
					y = x / y;
				}

				if (z_table[SearchLength - 1 - (index + 1)] >= z_table[SearchLength - 1 - index])
				{
					Output = z_table[SearchLength - 1 - index] + (y * (z_table[SearchLength - 1 - (index + 1)] - z_table[SearchLength - 1 - index])) / 1024;
				}
				else
				{
					Output = z_table[SearchLength - 1 - index] - (y * (z_table[SearchLength - 1 - index] - z_table[SearchLength - 1 - (index + 1)])) / 1024;
				}
			}

			return Output;
		}

		//http://digital.ni.com/public.nsf/allkb/AC7D9E11CC2279058625683B00532E08 2017-12-11
		public static double interpTable_2Ds16(double xVal, double yVal, double[] x_table, double[] y_table, double[,] z_table)
		{
			int yidx = 0;
			int xidx = 0;
			double y, x, result;

			//Out of range saturation
			if (xVal > x_table[x_table.Length - 1])
			{
				xVal = x_table[x_table.Length - 1];
			}
			else if (xVal < x_table[0])
			{
				xVal = x_table[0];
			}

			if (yVal > y_table[y_table.Length - 1])
			{
				yVal = y_table[y_table.Length - 1];
			}
			else if (yVal < y_table[0])
			{
				yVal = y_table[0];
			}

			if (y_table.Length > 1)
			{
				yidx = y_table.Length - 2;
				for (; yidx > -1; yidx--)
				{
					if (yVal > y_table[yidx])
					{
						break;
					}
				}

				if (yidx < 0)
				{
					yidx = 0;
				}

				y = y_table[yidx + 1] - y_table[yidx];
				if (y != 0)
				{
					y = (yVal - y_table[yidx]) / y;
				}
			}
			else
			{
				y = 0;
				yidx = 0;
			}

			if ((x_table.Length > 1))
			{
				xidx = x_table.Length - 2;
				for (; xidx > -1; xidx--)
				{
					if (xVal > x_table[xidx])
					{
						break;
					}
				}
				if (xidx < 0)
				{
					xidx = 0;
				}

				x = x_table[xidx + 1] - x_table[xidx];
				if (x != 0)
				{
					x = (xVal - x_table[xidx]) / x;
				}
			}
			else
			{
				x = 0;
				xidx = 0;
			}

			result = 0;
			// Zero-weight terms are skipped, so index+1 is never read on a one-entry axis.
			// Example: axes {0,10}, z[0,0]=0, z[1,0]=10, z[0,1]=20, z[1,1]=30, point (5,5) weights
			// each by 0.25, giving 15.
			result = result + (1 - y) * (1 - x) * z_table[xidx, yidx];
			if (y != 0)
			{
				result = result + (y) * (1 - x) * z_table[xidx, yidx + 1];
			}
			if (x != 0)
			{
				result = result + (x) * (1 - y) * z_table[xidx + 1, yidx];
			}
			if (y != 0 && x != 0)
			{
				result = result + (y) * (x) * z_table[xidx + 1, yidx + 1];
			}

			return result;
		}
	}
}
