/*
 * Current color-search settings type, reusing every V2 property, so Version still reports 3.
 */
namespace LorraLia.OpenCVAuras.Triggers.ColorSearch;

public record ColorSearchTriggerProperties : ColorSearchTriggerPropertiesV2
{
    public override string ToString() => $"[{GetType().Name}] Color: {TargetColor}";
}
