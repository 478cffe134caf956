/*
 * Properties editor for objects that hold errors. It exposes a live error list, clear and popup
 * commands, and popup geometry with size limits and offsets.
 */
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.ViewModels;

public interface IHasErrorsEditor : IAuraPropertiesEditor<IHasErrors>
{
    public DynamicData.IObservableList<TordaLor.Modularity.ErrorInfo> Errors { get; }
    public TordaLor.Scaffolding.ICommandWrapper ClearCommand { get; }
    public TordaLor.Scaffolding.ICommandWrapper PopupCommand { get; }
    /// <summary>
    /// Width, Height and the offsets are settable, while the min and max bounds are read-only, so
    /// implementations own the limits.
    /// </summary>
    public bool IsOpen { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
    public double MaxHeight { get; }
    public double MaxWidth { get; }
    public double MinWidth { get; }
    public double MinHeight { get; }
    public double HorizontalOffset { get; set; }
    public double VerticalOffset { get; set; }
}
