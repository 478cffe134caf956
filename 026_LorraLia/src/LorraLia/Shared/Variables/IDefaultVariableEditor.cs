/*
 * Disposable reactive editor for one default variable: its name and value, display name,
 * description, priority, an item property and an enabled flag.
 */
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Variables;

public interface IDefaultVariableEditor : IDisposableReactiveObject
{
    bool IsEnabled { get; set; }

    string VariableName { get; }

    object VariableValue { get; }

    string Name { get; }

    string Description { get; }
    
    IEyeItem Item { get; set; }
    
    int Priority { get; }
}
