using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using LorraLia.Shared;
using LorraLia.Shared.Bindings;
using LorraLia.Shared.Model;
using LorraLia.UI.AuraTree.ViewModels;
using LorraLia.UI.Bindings.Models;
using ReactiveUI;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace LorraLia.UI.Bindings.ViewModels;

/// <summary>
/// The bindings of the item selected in the main window (Value): its bindable properties grouped by the type that
/// declares them (BindablePropertiesTree); AddBindingCommand binds the chosen property (PropertyPath) to the property
/// whose path it is given, of the item selected in the aura tree (else of Value itself); RemoveBindingCommand drops
/// the binding of PropertyPath. Bindings are saved with the item.
/// </summary>
public sealed class AuraBindingsEditorViewModel : AuraObjectBase<EmptyAuraProperties>, IAuraBindingsEditor
{
    private readonly IBindablePropertyRepository propertyRepository;
    private readonly ObservableCollection<ITreeViewItemViewModel> propertiesTree = new();

    public AuraBindingsEditorViewModel(IBindablePropertyRepository propertyRepository, IWebAuraTreeAdapter auraTree, IConfigProvider<BindingsEditorConfig> configProvider)
    {
        this.propertyRepository = propertyRepository;
        AuraTree = auraTree;
        ShowBindings = configProvider.ActualConfig.ShowBindings;
        BindablePropertiesTree = new ReadOnlyObservableCollectionEx<ITreeViewItemViewModel>(propertiesTree);
        AddBindingCommand = CommandWrapper.Create<string>(AddBinding);
        RemoveBindingCommand = CommandWrapper.Create(() => Value?.RemoveBinding(PropertyPath));
        this.WhenAnyValue(x => x.Value).Subscribe(_ => FillTree()).AddTo(Anchors);
    }

    public IAuraObject Value { get; set; }

    public string PropertyPath { get; set; }

    public bool IsOpen { get; set; }

    public double Width { get; set; } = 400;

    public double Height { get; set; } = 300;

    public double HorizontalOffset { get; set; }

    public double VerticalOffset { get; set; }

    public IAuraReactiveBinding PropertyBinding => Value?.ResolveBinding(PropertyPath);

    public bool ShowBindings { get; }

    public double MaxHeight => 800;

    public double MaxWidth => 800;

    public double MinWidth => 200;

    public double MinHeight => 100;

    public IWebAuraTreeAdapter AuraTree { get; }

    public ICommand AddBindingCommand { get; }

    public ICommand RemoveBindingCommand { get; }

    public IReadOnlyObservableCollection<ITreeViewItemViewModel> BindablePropertiesTree { get; }

    public BindablePropertyInfo ResolveByPath(Type type, string propertyPath) => propertyRepository.GetPropertyOrDefault(type, propertyPath);

    private void AddBinding(string sourcePropertyPath)
    {
        var source = (AuraTree.SelectedItem?.Content as EyeItemTreeViewItemViewModel)?.Item ?? Value;
        Value.AddOrUpdateBinding(new AuraBindingProperties
        {
            SourceId = source.Id,
            SourcePropertyPath = sourcePropertyPath,
            TargetPropertyPath = PropertyPath,
        });
    }

    private void FillTree()
    {
        propertiesTree.Clear();
        if (Value == null)
        {
            return;
        }

        foreach (var group in propertyRepository.GetProperties(Value.GetType()).GroupBy(x => x.PropertyInfo.DeclaringType))
        {
            propertiesTree.Add(new BindablePropertyGroup(group.Key.Name, group.Select(x => new BindablePropertyItem(x)).ToArray()));
        }
    }

    public sealed class BindablePropertyGroup : TreeViewItemViewModel, IDirectoryTreeViewItemViewModel
    {
        public BindablePropertyGroup(string name, BindablePropertyItem[] properties)
        {
            Content = name;
            Properties = properties;
        }

        public BindablePropertyItem[] Properties { get; }
    }

    public sealed class BindablePropertyItem : TreeViewItemViewModel
    {
        public BindablePropertyItem(BindablePropertyInfo property)
        {
            Content = property;
        }
    }
}
