using System.Collections.Generic;
using TordaLor.UI;

namespace LorraLia.Shared.Bindings;

public interface IWebAuraTreeAdapter
{
    /// <summary>
    /// Only exposes the current selection; nothing here changes it.
    /// </summary>
    ITreeViewItemViewModel SelectedItem { get; }

    /// <summary>
    /// The top nodes of the tree (the items outside any folder).
    /// </summary>
    IReadOnlyList<ITreeViewItemViewModel> Items { get; }

    /// <summary>
    /// Text the shown items' names contain; empty shows all.
    /// </summary>
    string FilterText { get; set; }
}
