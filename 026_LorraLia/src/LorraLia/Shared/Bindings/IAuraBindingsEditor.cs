/*
 * State of a popup that edits a binding for one property path of an aura object. It covers the
 * popup's position and size limits, the binding for that path, and add and remove commands. It
 * also holds trees for picking a bindable property or an item.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace LorraLia.Shared.Bindings;

public interface IAuraBindingsEditor : IAuraObject
{
    IAuraObject Value { get; set; }
    
    string PropertyPath { get; set; }

    bool IsOpen { get; set; }
    
    double Width { get; set; }
    double Height { get; set; }
    
    double HorizontalOffset { get; set; }
    double VerticalOffset { get; set; }

    IAuraReactiveBinding PropertyBinding { get; }

    bool ShowBindings { get; }
    double MaxHeight { get; }
    double MaxWidth { get; }
    double MinWidth { get; }
    double MinHeight { get; }

    IWebAuraTreeAdapter AuraTree { get; }

    BindablePropertyInfo ResolveByPath(Type type, string propertyPath);
    
    ICommand AddBindingCommand { get; }
    
    ICommand RemoveBindingCommand { get; }

    IReadOnlyObservableCollection<ITreeViewItemViewModel> BindablePropertiesTree { get; }
}
