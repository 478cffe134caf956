// Stand-in for BlazorReteJs's graph model (library not served): the serialized editor state and the
// node wrapper the editor hands to node views.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BlazorReteJs.Api;

namespace BlazorReteJs;

/// <summary>
/// The editor's graph as exchanged with the page: its nodes and connections.
/// </summary>
public class EditorJson
{
    public IReadOnlyList<ReteNode> Nodes { get; init; } = new List<ReteNode>();

    public IReadOnlyList<ReteConnection> Connections { get; init; } = new List<ReteConnection>();
}

/// <summary>
/// A node shown by the editor, with its content and whether it is selected.
/// </summary>
public class BlazorReteNode<TParams> : INotifyPropertyChanged
{
    private bool selected;

    public TParams Content { get; init; }

    public bool Selected
    {
        get => selected;
        set
        {
            if (selected == value)
            {
                return;
            }

            selected = value;
            RaisePropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
