/*
 * Defines the editor for one row of an entity list editor, in three layers. The first is untyped,
 * the second fixes the edited value type T, and the third also narrows the type of the owning list
 * editor.
 */
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.EntityListEditor;

public interface IAuraEntityEditorViewModel : IDisposableReactiveObject, IPropertyEditorViewModel, ICanSetIndex
{
    IPropertyEditorViewModel PropertyEditor { get; }
    IGenericAuraEntityListEditorViewModel Owner { get; }
    bool IsMouseOver { get; set; }
    bool IsMaximized { get; }
}

public interface IAuraEntityEditorViewModel<T> : IAuraEntityEditorViewModel where T : IAuraObject
{
    IAuraEntityListEditorViewModel<T> Owner { get; }
    T Value { get; set; }
}

public interface IAuraEntityEditorViewModel<T, out TListEditor> : IAuraEntityEditorViewModel<T> where T : IAuraObject where TListEditor : class, IAuraEntityListEditorViewModel<T>
{
    /// <summary>
    /// Hides the inherited Owner so that callers get the concrete list editor type without a cast.
    /// </summary>
    new TListEditor Owner { get; }
}
