// Stand-in for gong-wpf-dragdrop (not served): the contracts a drag source and a drop target see.
using System;
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop;

/// <summary>
/// Where the pointer is relative to the item under it.
/// </summary>
[Flags]
public enum RelativeInsertPosition
{
    None = 0,
    BeforeTargetItem = 1,
    AfterTargetItem = 2,
    TargetItemCenter = 4,
}

/// <summary>
/// What is being dragged and where it comes from.
/// </summary>
public interface IDragInfo
{
    object Data { get; }

    object SourceItem { get; }

    IEnumerable SourceCollection { get; }

    UIElement VisualSource { get; }
}

/// <summary>
/// The state of a drag over a drop target; a handler sets Effects and DropTargetAdorner.
/// </summary>
public interface IDropInfo
{
    object Data { get; }

    IDragInfo DragInfo { get; }

    UIElement VisualTarget { get; }

    UIElement VisualTargetItem { get; }

    IEnumerable TargetCollection { get; }

    /// <summary>
    /// Index in the target collection as the user sees it (filtered).
    /// </summary>
    int InsertIndex { get; }

    /// <summary>
    /// Index in the target collection ignoring any filter of the view.
    /// </summary>
    int UnfilteredInsertIndex { get; }

    RelativeInsertPosition InsertPosition { get; }

    DragDropKeyStates KeyStates { get; }

    DragDropEffects Effects { get; set; }

    /// <summary>
    /// Adorner type shown over the target, one of <see cref="DropTargetAdorners"/>.
    /// </summary>
    Type DropTargetAdorner { get; set; }
}

public interface IDropTarget
{
    void DragOver(IDropInfo dropInfo);

    void Drop(IDropInfo dropInfo);
}
