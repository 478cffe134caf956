/*
 * A closable editor that raises change notifications around one IAuraObject Value. It exposes that
 * value's properties editor and errors editor, a settable value type, load, enabled and read-only
 * flags, an error flag, and a minimum height.
 */
using System.ComponentModel;
using System.Reactive;
using System.Windows.Input;
using LorraLia.Shared.ViewModels;
using JetBrains.Annotations;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;

namespace LorraLia.Shared.EntityListEditor;

public interface IPropertyEditorViewModel : ICloseable, INotifyPropertyChanged, ICanSetIndex
{
    ICommand CloseCommand { get; }
    IAuraObject Value { get; set; }
    IAuraPropertiesEditor ValueEditor { get; }
    IHasErrorsEditor ErrorsEditor { get; }

    Type ValueType { get; set; }

    bool IsLoaded { get; set; }
    bool IsEnabled { get; set; }
    bool IsReadOnly { get; set; }
    bool CanClose { get; }
    bool HasErrors { get; }
    double MinHeight { get; }
}
