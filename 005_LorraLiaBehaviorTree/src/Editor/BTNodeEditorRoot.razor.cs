/*
 * Wrapper component that takes a caller-supplied CSS class, inline style and child content.
 */
using Microsoft.AspNetCore.Components;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTNodeEditorRoot : ComponentBase
{
    [Parameter] public string Class { get; set; }

    [Parameter] public string Style { get; set; }

    [Parameter] public RenderFragment ChildContent { get; set; }
}
