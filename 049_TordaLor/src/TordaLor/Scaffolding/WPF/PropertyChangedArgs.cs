using System.ComponentModel;

namespace TordaLor.Scaffolding.WPF;

/// <summary>
/// Cached change notifications of the pair types.
/// </summary>
internal static class PropertyChangedArgs
{
    public static readonly PropertyChangedEventArgs SecondPropertyChangedArgs = new("Item2");
}
