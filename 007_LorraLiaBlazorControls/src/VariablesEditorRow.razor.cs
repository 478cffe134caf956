/*
 * Blazor component for one variable row, identified by the VariableName parameter, with injected
 * clock, notification and clipboard services.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Windows;
using AntDesign;
using DynamicData.Binding;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Variables;
using Microsoft.AspNetCore.Components;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls
{
    public partial class VariablesEditorRow : BlazorReactiveComponent
    {
        [Inject]
        protected IClock Clock { get; init; }
        
        [Inject]
        protected INotificationService NotificationService { get; init; }
        
        [Parameter]
        public string VariableName { get; set; }

        public AuraVariable Variable { get; }
        
        /// <summary>
        /// Receives the enclosing VariablesEditor through a cascading value named "Editor", so the
        /// row gets it only when an ancestor cascades a value under that name.
        /// </summary>
        [CascadingParameter(Name = nameof(Editor))]
        public VariablesEditor Editor { get; set; }
        
        public bool IsInEditMode { get; }
        
        public string UserValue { get; }

        public bool CanUpdate { get; }
        
        [Inject]
        protected IClipboardManager ClipboardManager { get; init; }
    }
}
