/*
 * Describes a filled, bordered rectangle on the overlay. Each default With method assigns one or
 * two properties on the same instance and returns it, so calls chain, as in
 * WithRect(r).WithBackground(c).WithOpacity(0.5f).
 */
using System.Drawing;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.ScreenOverlay;

public interface IOnScreenRectangle : IOnScreenObject
{
    Color Background { get; set; }
    
    Color BorderColor { get; set; }
    
    float BorderThickness { get; set; }

    /// <summary>
    /// Copies both the rectangle's size and its top-left corner: a rectangle at (10,20) sized
    /// 300x40 sets Size to (300,40) and Location to (10,20).
    /// </summary>
    IOnScreenRectangle WithRect(Rectangle rect)
    {
        Size = rect.Size;
        Location = rect.Location;
        return this;
    }
    
    IOnScreenRectangle WithLocation(Point location)
    {
        Location = location;
        return this;
    }

    IOnScreenRectangle WithSize(Size size)
    {
        Size = size;
        return this;
    }
    
    IOnScreenRectangle WithOpacity(float opacity)
    {
        Opacity = opacity;
        return this;
    }
    
    IOnScreenRectangle WithBackground(Color background)
    {
        Background = background;
        return this;
    }

    IOnScreenRectangle WithBorderColor(Color borderColor)
    {
        BorderColor = borderColor;
        return this;
    }
    
    IOnScreenRectangle WithBorderThickness(float borderThickness)
    {
        BorderThickness = borderThickness;
        return this;
    }
}
