/*
 * Holds the display settings for a highlighted code block and, on the first render only, asks the
 * injected highlight service to initialize on demand, so that setup runs once the component's
 * markup is in the page.
 */
using LorraLia.Blazor.Shared.Services;
using Microsoft.AspNetCore.Components;

namespace LorraLia.Blazor.Shared.Controls;

public partial class HighlightedCodeBlock : ComponentBase
{

    [Inject]
    public required ICodeHighlightService CodeHighlightService { get; init; }
    
    [Parameter]
    public string Code { get; set; } = string.Empty;

    [Parameter]
    public string Language { get; set; } = "csharp";

    [Parameter]
    public string FileName { get; set; } = string.Empty;

    [Parameter]
    public bool EnableCopyButton { get; set; }

    [Parameter]
    public bool TrimWhitespace { get; set; } = true;

    [Parameter]
    public string Class { get; set; } = string.Empty;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Later renders skip the call, so each component instance requests initialization once.
        if (firstRender)
        {
            await CodeHighlightService.InitializeOnDemandAsync();
        }
    }

}
