// Stand-in for gong-wpf-dragdrop (not served): the default drag handler.
namespace GongSolutions.Wpf.DragDrop;

public class DefaultDragHandler
{
    /// <summary>
    /// A drag starts when there is something to drag.
    /// </summary>
    public virtual bool CanStartDrag(IDragInfo dragInfo)
    {
        return dragInfo?.Data != null;
    }
}
