/*
 * Declares a model that places an aura from its own bounds, its source's bounds, an offset and an
 * anchor, with reset commands and an evaluator over linked auras.
 */
using System.Windows.Input;
using LorraLia.Controls.Services.Regions;
using LorraLia.OnTopReplica;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using TordaLor.Bindings;

namespace LorraLia.Controls.Models;

public interface IComplexPositionModel : IAuraModel<ComplexPositionProperties>
{
    ReactiveRectangle Bounds { get; }
    ReactiveRectangle SourceBounds { get; }
    
    ReactiveRectangle BoundsOffset { get; }
    RegionAnchorType AnchorType { get; set; }
    bool IsLinkedToSource { get; }
    bool SourceBoundsAreAbsolute { get; set; }

    /// <summary>
    /// The offset has three reset commands: one for the whole offset, one for only its location and
    /// one for only its size.
    /// </summary>
    ICommand ResetAnchorCommand { get; }
    ICommand ResetOffsetCommand { get; }
    ICommand ResetOffsetLocationCommand { get; }
    ICommand ResetOffsetSizeCommand { get; }

    #region LinkedAuraList
    IAuraListStateEvaluator LinkedAuras { get; }
    #endregion
}
