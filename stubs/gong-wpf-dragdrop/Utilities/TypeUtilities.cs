// Stand-in for gong-wpf-dragdrop (not served): collection helpers of its Utilities namespace.
using System.Collections;
using System.ComponentModel;

namespace GongSolutions.Wpf.DragDrop.Utilities;

public static class TypeUtilities
{
    /// <summary>
    /// The list behind a collection or a collection view, null when there is none to insert into.
    /// </summary>
    public static IList TryGetList(this IEnumerable enumerable)
    {
        return enumerable switch
        {
            IList list => list,
            ICollectionView view => view.SourceCollection as IList,
            _ => null
        };
    }
}
