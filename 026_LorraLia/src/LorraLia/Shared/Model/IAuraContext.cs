/*
 * Gathers what an aura works with: its overlays, its triggers, and three action groups for enter,
 * while-active and exit. It also carries a nullable IsActive and a readiness flag.
 */
using LorraLia.Shared.Actions;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using TordaLor.Common;

namespace LorraLia.Shared.Model;

public interface IAuraContext : IEyeContext, IHasBoundsWindow, IHasAttachedWindow, IPauseController
{
    IComplexAuraOverlay Overlays { get; }
    IComplexAuraTrigger Triggers { get; }
    IComplexAuraAction OnEnterActions { get; }
    IComplexAuraAction WhileActiveActions { get; }
    IComplexAuraAction OnExitActions { get; }
    bool? IsActive { get; }
    bool IsReady { get; }
}
