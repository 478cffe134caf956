namespace TordaLor.Scaffolding.WPF;

public static class EnumHelper
{
    /// <summary>
    /// An enum value paired with the text shown for it.
    /// </summary>
    public sealed record EnumValueWithDescription<T>(T Value, string Description);
}
