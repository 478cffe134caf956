using TordaLor.Blazor;

namespace LorraLia.Blazor.Shared.Preview;

/// <summary>
/// Read-only preview of one trigger, action or overlay; the properties it shows are its data
/// context.
/// </summary>
public abstract class AuraPreviewComponent<TProperties> : BlazorReactiveComponent<TProperties>
{
}
