using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Blazor;

/// <summary>
/// Component whose view model is its DataContext (a parameter, also set as ViewModel). Subscriptions
/// that live as long as the component go into Anchors, which is disposed with it.
/// </summary>
public class BlazorReactiveComponent<TContext> : ComponentBase, INotifyPropertyChanged, IAsyncDisposable
{
    private readonly BehaviorSubject<TContext> dataContextSubject = new(default);

    /// <summary>
    /// The same set as Anchors.
    /// </summary>
    protected readonly CompositeDisposable disposables;

    public BlazorReactiveComponent()
    {
        Log = GetType().PrepareLogger();
        disposables = Anchors;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public CompositeDisposable Anchors { get; } = new();

    [Inject]
    public IJSRuntime JsRuntime { get; init; }

    [Parameter]
    public TContext DataContext
    {
        get => dataContextSubject.Value;
        set
        {
            if (EqualityComparer<TContext>.Default.Equals(dataContextSubject.Value, value))
            {
                return;
            }

            dataContextSubject.OnNext(value);
            RaisePropertyChanged();
        }
    }

    [Parameter]
    public TContext ViewModel
    {
        get => DataContext;
        set => DataContext = value;
    }

    public TContext Model
    {
        get => DataContext;
        set => DataContext = value;
    }

    public TContext ReactiveObj => DataContext;

    /// <summary>
    /// The current DataContext on subscription, then each new one.
    /// </summary>
    public IObservable<TContext> DataContextProperty => dataContextSubject;

    /// <summary>
    /// False until the component has rendered for the first time.
    /// </summary>
    public bool IsMounted { get; private set; }

    protected IFluentLog Log { get; }

    protected IFluentLog log => Log;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (!firstRender)
        {
            return;
        }

        IsMounted = true;
        await OnAfterFirstRenderAsync();
    }

    /// <summary>
    /// Runs once, after the first render, when element references are bound.
    /// </summary>
    protected virtual Task OnAfterFirstRenderAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Re-renders the component; safe to call from any thread.
    /// </summary>
    protected Task Update()
    {
        return InvokeAsync(StateHasChanged);
    }

    protected Task InvokeOnUiAsync(Action action)
    {
        return InvokeAsync(action);
    }

    /// <summary>
    /// Runs the action on the component's dispatcher; an exception goes to onError (or the log)
    /// instead of the caller.
    /// </summary>
    protected async Task InvokeAsyncSafe(Func<Task> action, Action<Exception> onError = null)
    {
        try
        {
            await InvokeAsync(action);
        }
        catch (Exception e)
        {
            if (onError != null)
            {
                onError(e);
            }
            else
            {
                Log.HandleUiException(e);
            }
        }
    }

    protected void TrackDisposable(IDisposable disposable)
    {
        Anchors.Add(disposable);
    }

    protected static Task Sleep(int milliseconds)
    {
        return Task.Delay(milliseconds);
    }

    protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public virtual ValueTask DisposeAsync()
    {
        Anchors.Dispose();
        dataContextSubject.OnCompleted();
        return ValueTask.CompletedTask;
    }
}

/// <summary>
/// Component with an untyped DataContext.
/// </summary>
public class BlazorReactiveComponent : BlazorReactiveComponent<object>
{
}
