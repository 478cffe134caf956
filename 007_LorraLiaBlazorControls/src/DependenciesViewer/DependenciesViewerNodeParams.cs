/*
 * Declares a read-only record struct that carries one AuraId string.
 */
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls.DependenciesViewer;

public readonly record struct DependenciesViewerNodeParams
{
    public string AuraId {get; init;}
}
