namespace LorraLia.Shared.Model;

/// <summary>
/// Marks a property of an aura object whose changes are saved: AuraObjectBase watches the
/// marked properties and reports their changes in PropertiesChanges.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class AuraPropertyAttribute : Attribute
{
}
