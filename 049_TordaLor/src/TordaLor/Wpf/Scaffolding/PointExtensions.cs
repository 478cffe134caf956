/*
 * Tests whether two System.Drawing points lie within inclusive per-axis tolerances, so (3,5) and
 * (5,5) match when allowedDeltaX is 2.
 */
using System;
using System.Drawing;

namespace TordaLor.Wpf.Scaffolding
{
    public static class PointExtensions
    {
        public static bool AreEqual(this Point point, Point other, int allowedDeltaX = 0, int allowedDeltaY = 0)
        {
            return Math.Abs(point.X - other.X) <= allowedDeltaX && Math.Abs(point.Y - other.Y) <= allowedDeltaY;
        }
    }
}
