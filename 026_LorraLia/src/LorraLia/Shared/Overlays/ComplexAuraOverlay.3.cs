/*
 * Declares a sealed overlay type that also acts as a list of aura overlays, built on an aura base
 * with empty properties.
 */
using DynamicData;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Services.Overlay;
using LorraLia.UIBinding;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace LorraLia.Shared.Overlays;

public sealed class ComplexAuraOverlay : AuraObjectBase<EmptyAuraProperties>, IComplexAuraOverlay, IComplexAuraList<IAuraOverlay>
{
}
