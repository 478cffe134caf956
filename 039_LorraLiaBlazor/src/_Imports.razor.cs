/*
 * Component class with no members; rendering it produces no output.
 */
#pragma warning disable 1591

namespace LorraLia.Blazor
{
    public class _Imports : global::Microsoft.AspNetCore.Components.ComponentBase
    {
    }
}
#pragma warning restore 1591
