namespace LorraLia.Blazor.Controls;

/// <summary>
/// The object RazorTestClass creates and carries for its lifetime.
/// </summary>
public sealed class TestClass
{
}
