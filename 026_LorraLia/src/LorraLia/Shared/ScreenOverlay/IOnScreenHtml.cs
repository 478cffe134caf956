/*
 * Describes an on-screen object that displays an HTML string, with default fluent setters that
 * assign location, size or markup and return the same instance for chaining.
 */
namespace LorraLia.Shared.ScreenOverlay;

public interface IOnScreenHtml : IOnScreenObject
{
    string Html { get; set; }
    
    IOnScreenHtml WithLocation(System.Drawing.Point location)
    {
        Location = location;
        return this;
    }
    
    IOnScreenHtml WithSize(System.Drawing.Size size)
    {
        Size = size;
        return this;
    }
    
    IOnScreenHtml WithRect(System.Drawing.Rectangle rect)
    {
        Location = rect.Location;
        Size = rect.Size;
        return this;
    }

    IOnScreenHtml WithHtml(string html)
    {
        Html = html;
        return this;
    }
}
