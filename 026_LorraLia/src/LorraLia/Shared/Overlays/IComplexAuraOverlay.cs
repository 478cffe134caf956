namespace LorraLia.Shared.Overlays;

/// <summary>
/// The overlays of one aura, held as one aura object.
/// </summary>
public interface IComplexAuraOverlay : IComplexAuraList<IAuraOverlay>, IAuraObject
{
}
