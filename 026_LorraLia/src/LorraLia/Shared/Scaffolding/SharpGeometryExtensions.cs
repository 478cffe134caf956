/*
 * Converts rectangles, points and sizes between ImageSharp geometry and the System.Drawing and WPF
 * types, copying fields one to one. Integer-to-integer and float-to-float conversions are exact.
 * Conversions from float or double to integer fields cast each field to int, which truncates
 * toward zero rather than rounding.
 */
using SixLabors.ImageSharp;

namespace LorraLia.Shared.Scaffolding;

public static class SharpGeometryExtensions
{
    public static Rectangle ToSharpRectangle(this System.Drawing.Rectangle rect)
    {
        return new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
    }
    
    public static System.Drawing.Rectangle ToWinRectangle(this RectangleF rect)
    {
        // Example: X 3.9 and Width 10.6 give X 3 and Width 10, so the right edge can shift left by
        // almost one unit; X -1.5 becomes -1.
        return new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
    }
    
    public static System.Drawing.Rectangle ToWinRectangle(this Rectangle rect)
    {
        return new System.Drawing.Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
    }
    
    public static RectangleF ToSharpRectangleF(this System.Drawing.RectangleF rect)
    {
        return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
    }
    
    public static System.Drawing.RectangleF ToWinRectangleF(this RectangleF rect)
    {
        return new System.Drawing.RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
    }
    
    public static RectangleF ToSharpRectangleF(this System.Windows.Rect rect)
    {
        // Doubles are narrowed to float, so very large or finely fractional WPF values lose
        // precision.
        return new RectangleF((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);
    }
    
    public static Rectangle ToSharpRectangle(this System.Windows.Rect rect)
    {
        return new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
    }
        
    public static System.Windows.Rect ToWpfRectangle(this RectangleF rect)
    {
        // Fields are truncated to whole numbers before widening back to double, so fractional
        // parts are lost.
        return new System.Windows.Rect((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
    }
    
    public static Point ToSharpPoint(this System.Drawing.Point rect)
    {
        return new Point(rect.X, rect.Y);
    }
    
    public static System.Drawing.Point ToWinPoint(this Point rect)
    {
        return new System.Drawing.Point(rect.X, rect.Y);
    }
    
    public static Size ToSharpSize(this System.Drawing.Size rect)
    {
        return new Size(rect.Width, rect.Height);
    }
    
    public static System.Drawing.Size ToWinSize(this Size rect)
    {
        return new System.Drawing.Size(rect.Width, rect.Height);
    }
}
