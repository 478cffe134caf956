/*
 * Abstract base for editors of default variables: derived classes supply Name and Description and
 * may set Priority, while IsEnabled and Item can be set from outside.
 */
using LorraLia.Shared.Model;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Variables;

public abstract class DefaultVariableEditorBase : DisposableReactiveObjectWithLogger, IDefaultVariableEditor
{
    public abstract string Name { get; }
    
    public abstract string Description { get; }

    public bool IsEnabled { get; set; }

    public IEyeItem Item { get; set; }

    public int Priority { get; protected set; }

    public string VariableName { get; }

    public object VariableValue { get; }

    public SourceCacheAccessor<AuraVariable, string> LocalVariableAccessor { get; }

    public SourceCacheAccessor<AuraVariable, string> VariableAccessor { get; }
}
