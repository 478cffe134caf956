/*
 * Component that renders nothing and exposes one TestClass instance, created when the component is
 * constructed and kept for its lifetime.
 */
#pragma warning disable 1591
using LorraLia.Shared;

namespace LorraLia.Blazor.Controls
{
    public class RazorTestClass : Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        }
        #pragma warning restore 1998
 
    public TestClass Instance { get; } = new();
    }
}
#pragma warning restore 1591
