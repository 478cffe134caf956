using System.Reactive.Disposables;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.ViewModels;

/// <summary>
/// Base of the editors of an aura part: Source is the edited object, which the editor may be given
/// again and again; the subscriptions that follow it live in SerialDisposable, released with the editor.
/// </summary>
public abstract class AuraPropertiesEditorBase<T> : DisposableReactiveObjectWithLogger, IAuraPropertiesEditor<T>
    where T : IDisposableReactiveObject
{
    protected AuraPropertiesEditorBase()
    {
        SerialDisposable = new CompositeDisposable().AddTo(Anchors);
    }

    protected CompositeDisposable SerialDisposable { get; }

    public T Source { get; set; }

    IDisposableReactiveObject IAuraPropertiesEditor.Source
    {
        get => Source;
        set => Source = (T)value;
    }

    public bool IsMaximized { get; set; }

    public double MinHeight { get; protected set; }
}
