/*
 * Edits the default variables of one settable IEyeItem through a collection of variable editors.
 * It offers a BindToAll command and an asynchronous BindAllChildren that takes a variable name.
 */
using LorraLia.Shared.Variables;
using TordaLor.Scaffolding;
using System.ComponentModel;
using System.Threading.Tasks;

namespace LorraLia.Shared.HierarchicalDefaultProperties;

public interface IEyeItemDefaultPropertiesEditor : INotifyPropertyChanged, IDisposableReactiveObject
{
    bool IsEnabled { get; }
    IEyeItem Item { get; set; }
    IReadOnlyObservableCollection<IDefaultVariableEditor> VariableEditors { get; }
    ICommandWrapper BindToAll { get; }

    Task BindAllChildren(string variableName);
}
