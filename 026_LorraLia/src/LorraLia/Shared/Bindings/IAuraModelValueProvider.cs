/*
 * Value provider that exposes the aura object, name and path it resolved as its source.
 */
namespace LorraLia.Shared.Bindings;

public interface IAuraModelValueProvider : IAuraValueProvider
{
    string ResolvedSourcePath { get; }
    string ResolvedSourceName { get; }
    
    IAuraObject ResolvedSource { get; } 
}
