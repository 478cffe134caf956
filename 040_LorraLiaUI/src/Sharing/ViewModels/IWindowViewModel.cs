namespace LorraLia.UI.Sharing.ViewModels;

/// <summary>
/// A view model shown as a window of its own (the export, import and pack message boxes).
/// </summary>
public interface IWindowViewModel
{
}
