using TordaLor.UI;

namespace LorraLia.Shared.Bindings;

public interface IWebAuraTreeAdapter
{
    /// <summary>
    /// Only exposes the current selection; nothing here changes it.
    /// </summary>
    ITreeViewItemViewModel SelectedItem { get; }
}
