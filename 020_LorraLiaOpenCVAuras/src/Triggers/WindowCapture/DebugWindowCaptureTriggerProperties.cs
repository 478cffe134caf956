/*
 * Marks window-capture trigger properties for a debug variant; it sets the settings version to 3
 * and prints only its type name.
 */
namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public sealed record DebugWindowCaptureTriggerProperties : WindowCaptureTriggerProperties, IEquatable<DebugWindowCaptureTriggerProperties>
{
    public override int Version { get; set; } = 3;

    public override string ToString()
    {
        return $"{nameof(DebugWindowCaptureTriggerProperties)}";
    }
}
