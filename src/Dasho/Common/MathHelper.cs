/*
 * Rotates 2D offsets and points by an angle in degrees using the standard rotation matrix, with
 * cos and -sin in the first row and sin and cos in the second.
 */
using System;
using System.Drawing;

namespace Dasho.Common
{
    internal class MathHelper
    {
        /// <summary>
        /// RotateDx and RotateDy give the two coordinates of the same rotation. Example: Dx 1, Dy 0
        /// at 90 degrees gives about 0 here and 1 from RotateDy, since cos is only near zero in
        /// floating point.
        /// </summary>
        public static double RotateDx(int Dx, int Dy, double angleInDegrees)
        {
            double NextAngle_Rd = angleInDegrees * (Math.PI / 180);
            double cos = Math.Cos(NextAngle_Rd);
            double sin = Math.Sin(NextAngle_Rd);
            double NewDx =  (Dx * cos) - (Dy * sin);
            return NewDx;
        }

        public static double RotateDy(int Dx, int Dy, double angleInDegrees)
        {
            double NextAngle_Rd = angleInDegrees * (Math.PI / 180);
            double cos = Math.Cos(NextAngle_Rd);
            double sin = Math.Sin(NextAngle_Rd);
            double NewDy =  (Dy * cos) + (Dx * sin);
            return NewDy;
        }

        public static Point RotatePoint(Point pointToRotate, Point centerPoint, double angleInDegrees)
        {
            double NextAngle_Rd = angleInDegrees * (Math.PI / 180);
            double cs = Math.Cos(NextAngle_Rd);
            double sn = Math.Sin(NextAngle_Rd);
            // The int cast truncates toward zero, so 9.9999 becomes 9. Example: (10, 0) around (0,
            // 0) by 90 degrees gives (0, 10).
            int NewX = (int)(cs * (pointToRotate.X - centerPoint.X) - sn * (pointToRotate.Y - centerPoint.Y) + centerPoint.X);
            int NewY = (int)(sn * (pointToRotate.X - centerPoint.X) + cs * (pointToRotate.Y - centerPoint.Y) + centerPoint.Y);
            return new System.Drawing.Point(NewX, NewY);
        }
    }
}
