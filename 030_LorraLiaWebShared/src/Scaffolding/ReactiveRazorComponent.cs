/*
 * Abstract base class for reactive Blazor components. It receives a JS runtime, a clock, an HTTP
 * context accessor and a navigation manager through injected init-only properties. It also exposes
 * a disposable group, the culture, a log and an ID to subclasses.
 */
namespace LorraLia.Web.Shared.Scaffolding
{
    using System.Globalization;
    using System.Reactive;
    using System.Reactive.Concurrency;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Http;
    using Microsoft.JSInterop;
    using TordaLor;
    using TordaLor.Logging;

    public abstract class ReactiveRazorComponent : ComponentBase
    {
        /// <summary>
        /// The default! initializer silences nullable warnings, because the framework fills
        /// injected properties after construction.
        /// </summary>
        [Inject]
        public Microsoft.JSInterop.IJSRuntime JsRuntime { get; init; } = default!;
        [Inject]
        public TordaLor.IClock Clock { get; init; } = default!;
        [Inject]
        public Microsoft.AspNetCore.Http.IHttpContextAccessor HttpContextAccessor { get; init; } = default!;
        [Inject]
        public Microsoft.AspNetCore.Components.NavigationManager NavigationManager { get; init; } = default!;
        /// <summary>
        /// CompositeDisposable holds a group of disposables that are all disposed together.
        /// </summary>
        public System.Reactive.Disposables.CompositeDisposable Anchors { get; }
        public System.Globalization.CultureInfo CurrentCulture { get; }
        protected TordaLor.Logging.IFluentLog Log { get; }
        public string Id { get; }
    }
}
