// Stand-in for BlazorReteJs's editor components (library not served): they take the graph and the
// commands as parameters and keep the nodes added to them; nothing is drawn.
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AspNetCore.Components;

namespace BlazorReteJs;

public class BlazorReteEditor : ComponentBase
{
    /// <summary>
    /// The graph shown; changes made in the editor come back through ComponentChanged.
    /// </summary>
    [Parameter]
    public EditorJson Component { get; set; }

    [Parameter]
    public EventCallback<EditorJson> ComponentChanged { get; set; }

    /// <summary>
    /// Runs the commands raised in the editor instead of the editor's own handling.
    /// </summary>
    [Parameter]
    public ICommand ExecuteCommandOverride { get; set; }

    /// <summary>
    /// True once the editor has rendered.
    /// </summary>
    public bool Loaded { get; private set; }

    protected override void OnAfterRender(bool firstRender)
    {
        Loaded = true;
        base.OnAfterRender(firstRender);
    }
}

/// <summary>
/// Editor whose nodes each carry a content of type TNodeParams.
/// </summary>
public class BlazorReteEditor<TNodeParams> : BlazorReteEditor
{
    private readonly List<TNodeParams> nodes = new();

    public IReadOnlyList<TNodeParams> Nodes => nodes;

    public Task Clear()
    {
        nodes.Clear();
        return Task.CompletedTask;
    }

    public Task Add(TNodeParams content)
    {
        nodes.Add(content);
        return Task.CompletedTask;
    }
}
