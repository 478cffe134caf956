namespace TordaLor.Common;

/// <summary>
/// Item that can be selected in a list or a tree.
/// </summary>
public interface ICanBeSelected
{
    bool IsSelected { get; set; }
}
