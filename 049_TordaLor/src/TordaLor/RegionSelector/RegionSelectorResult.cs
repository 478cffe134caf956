using System.Drawing;

namespace TordaLor.RegionSelector;

/// <summary>
/// The screen rectangle the user marked; empty when the selection was cancelled or failed.
/// </summary>
public sealed record RegionSelectorResult
{
    public Rectangle Selection { get; init; }

    public bool IsValid => !Selection.IsEmpty;
}
