/*
 * Describes view models that edit an ordered list of entities. They offer commands for adding,
 * clipboard copy and paste, cloning, bulk load and show toggles, and reordering, along with a
 * drag-and-drop target and a selected row editor. Each generic layer fixes one more type: first
 * the element type T, then the concrete DynamicData source list, then the owning container. Each
 * layer redeclares a member with the narrower type.
 */
using System.ComponentModel;
using DynamicData;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using GongSolutions.Wpf.DragDrop;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;

namespace LorraLia.Shared.EntityListEditor;

public interface IAuraEntityListEditorViewModel : IDisposableReactiveObject
{
    ICollectionView EditorsCollectionView { get; }
    CommandWrapper Add { get; }
    CommandWrapper ExecuteCommand { get; }
    CommandWrapper CopyPropertiesToClipboard { get; }
    CommandWrapper PastePropertiesFromClipboard { get; }
    CommandWrapper CloneActionCommand { get; }
    CommandWrapper CopyIdToClipboard { get; }
    CommandWrapper UnloadAll { get; }
    CommandWrapper LoadAll { get; }
    CommandWrapper ShowAll { get; }
    CommandWrapper HideAll { get; }
    CommandWrapper MoveItemUp { get; }
    CommandWrapper MoveItemDown { get; }
    CommandWrapper MoveItemToTop { get; }
    CommandWrapper MoveItemToBottom { get; }
    bool CanModifyItems { get; set; }
    bool CanModifyItemProperties { get; set; }
    bool IsEmpty { get; }
    int Count { get; }
    IDropTarget DropTarget { get; }
    IEntityContainer Source { get; }
    bool ShowAddNewItem { get; set; }
    bool IsMaximized { get; set; }
    double MinHeight { get; }
    /// <summary>
    /// Typed as the untyped row editor, so it can be set from any list editor layer.
    /// </summary>
    IAuraEntityEditorViewModel SelectedItem { get; set; }
}

public interface IAuraEntityListEditorViewModel<T> : IAuraEntityListEditorViewModel
{
    T MouseOverValue { get; }
    ISourceList<T> EntityList { get; }
    IReadOnlyObservableCollection<AuraEntityDescriptor> KnownEntities { get; }
    /// <summary>
    /// A settable predicate over entity descriptors that can be swapped at runtime.
    /// </summary>
    Func<AuraEntityDescriptor, bool> EntityFilter { get; set; }
}

public interface IAuraEntityListEditorViewModel<out TList, T> : IAuraEntityListEditorViewModel<T> where TList : ISourceList<T>
{
    /// <summary>
    /// Hides the base EntityList with the concrete TList. Because TList is declared out, an editor
    /// over a derived list type can be used where a base list type is expected.
    /// </summary>
    TList EntityList { get; }
}

public interface IAuraEntityListEditorViewModel<TContainer, out TList, T> : IAuraEntityListEditorViewModel<TList, T> where T : class, IAuraEntity where TList : ISourceList<T> where TContainer : IEntityContainer
{
    /// <summary>
    /// Redeclares Source with the concrete container type and adds a setter, which the base Source
    /// lacks.
    /// </summary>
    new TContainer Source { get; set; }
}

/// <summary>
/// Adds commands for clearing and saving default properties. IAuraEntityEditorViewModel.Owner
/// returns this type.
/// </summary>
public interface IGenericAuraEntityListEditorViewModel : IAuraEntityListEditorViewModel
{
    CommandWrapper ClearDefaultPropertiesCommand { get; }
    CommandWrapper SaveAsDefaultPropertiesCommand { get; }
}
