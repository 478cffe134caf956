/*
 * Declares the counter's view model, whose only state is the Count property, and a holder type
 * exposing a RazorTestClass through a get-only property.
 */
using System.Reactive.Disposables;
using DynamicData.Binding;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;
using Unity;
using Unity.Resolution;

namespace LorraLia.Blazor.Controls
{
    public class MainCounterViewModel : DisposableReactiveObject
    {
     
        public int Count { get; set; }
    }

    public class RazorTestClassHolder
    {
        public RazorTestClass RazorTestClass { get; }
    }
}
