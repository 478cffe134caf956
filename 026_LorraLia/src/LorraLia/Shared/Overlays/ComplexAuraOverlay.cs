using System.Reactive.Linq;
using DynamicData;
using LorraLia.Shared.Model;
using LorraLia.Shared.Triggers;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Overlays;

public sealed partial class ComplexAuraOverlay : AuraObjectBase<EmptyAuraProperties>, IComplexAuraOverlay
{
}
