namespace LorraLia.Shared.Services;

/// <summary>
/// Display name and category of an aura entity type (a trigger, action, node...).
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class AuraEntityAttribute : Attribute
{
    public string Name { get; set; }

    public string Category { get; set; }
}
