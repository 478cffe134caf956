/*
 * Labeled row component with label text or a label fragment, child content, and a CSS class for
 * each side.
 */
using Microsoft.AspNetCore.Components;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTNodeEditorRow : ComponentBase
{
    [Parameter]
    public string Label { get; set; }

    /// <summary>
    /// The defaults split Ant Design's 24-column grid 6 to 18, so the label takes a quarter of the
    /// row.
    /// </summary>
    [Parameter]
    public string LabelClass { get; set; } = "ant-col-6";

    [Parameter]
    public string ContentClass { get; set; } = "ant-col-18";

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string Style { get; set; }

    [Parameter]
    public RenderFragment LabelContent { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }
}
