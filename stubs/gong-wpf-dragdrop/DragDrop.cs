// Stand-in for gong-wpf-dragdrop (not served): the attached properties that handlers read.
using System.Windows;

namespace GongSolutions.Wpf.DragDrop;

public static class DragDrop
{
    /// <summary>
    /// An element with this set is not a drag source, nor an item to drop onto.
    /// </summary>
    public static readonly DependencyProperty DragSourceIgnoreProperty = DependencyProperty.RegisterAttached(
        "DragSourceIgnore", typeof(bool), typeof(DragDrop), new PropertyMetadata(false));

    /// <summary>
    /// Whether dropped items become the selection of the target items control.
    /// </summary>
    public static readonly DependencyProperty SelectDroppedItemsProperty = DependencyProperty.RegisterAttached(
        "SelectDroppedItems", typeof(bool), typeof(DragDrop), new PropertyMetadata(false));

    public static bool GetDragSourceIgnore(UIElement element) => (bool)element.GetValue(DragSourceIgnoreProperty);

    public static void SetDragSourceIgnore(UIElement element, bool value) => element.SetValue(DragSourceIgnoreProperty, value);

    public static bool GetSelectDroppedItems(UIElement element) => (bool)element.GetValue(SelectDroppedItemsProperty);

    public static void SetSelectDroppedItems(UIElement element, bool value) => element.SetValue(SelectDroppedItemsProperty, value);
}
