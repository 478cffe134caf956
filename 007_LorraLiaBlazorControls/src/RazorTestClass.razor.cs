/*
 * Component exposing one TestClass instance, created once per component.
 */
using Microsoft.AspNetCore.Components;

namespace LorraLia.Blazor.Controls;

public partial class RazorTestClass : ComponentBase
{
    public TestClass Instance { get; } = new();
}
