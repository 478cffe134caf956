// Stand-in for gong-wpf-dragdrop (not served): the two adorners a drop handler picks from.
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop;

public static class DropTargetAdorners
{
    /// <summary>
    /// Frames the item under the pointer: the dragged data goes into it.
    /// </summary>
    public static Type Highlight => typeof(DropTargetHighlightAdorner);

    /// <summary>
    /// A line between items: the dragged data goes between them.
    /// </summary>
    public static Type Insert => typeof(DropTargetInsertionAdorner);
}

public sealed class DropTargetHighlightAdorner : Adorner
{
    public DropTargetHighlightAdorner(UIElement adornedElement)
        : base(adornedElement)
    {
        IsHitTestVisible = false;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        var pen = new Pen(SystemColors.HighlightBrush, 2);
        drawingContext.DrawRectangle(null, pen, new Rect(AdornedElement.RenderSize));
    }
}

public sealed class DropTargetInsertionAdorner : Adorner
{
    public DropTargetInsertionAdorner(UIElement adornedElement)
        : base(adornedElement)
    {
        IsHitTestVisible = false;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        var pen = new Pen(SystemColors.HighlightBrush, 2);
        var size = AdornedElement.RenderSize;
        drawingContext.DrawLine(pen, new Point(0, size.Height), new Point(size.Width, size.Height));
    }
}
