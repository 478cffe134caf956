/*
 * Hosts a dynamically chosen component for a Rete node. The parent supplies the node's ids, label
 * and extra values as parameters, and each parameter update calls Rebind. The component type and
 * parameter dictionary used for rendering are read from Descriptor.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor.Controls.Services;

namespace LorraLia.BehaviorTree.Editor.Rete
{
    public partial class BehaviorTreeReteNodeHost : ComponentBase, IAsyncDisposable
    {
        [Parameter]
        public DynamicComponentId RegistrationId { get; set; }

        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public string EditorId { get; set; }

        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public object ExtraParams { get; set; }
        
        /// <summary>
        /// Filled by Blazor property injection before parameters are applied, so it is set by the
        /// time OnParametersSet runs.
        /// </summary>
        [Inject]
        public required IDynamicComponentParameterStorage ParameterStorage { get; init; } 
        
        /// <summary>
        /// Read from Descriptor on every access rather than cached, so it follows Descriptor.
        /// </summary>
        public Type ComponentType
        {
            get
            {
                return Descriptor.ComponentType;
            }
        }

        public IDictionary<string, object> ComponentParameters
        {
            get
            {
                return Descriptor.Parameters;
            }
        }

        /// <summary>
        /// Runs after the first parameter set and after every later update from the parent, so
        /// Rebind sees the current values.
        /// </summary>
        protected override void OnParametersSet()
        {
            Rebind();
        }

        /// <summary>
        /// Returns an already completed ValueTask, so disposal finishes at once.
        /// </summary>
        public ValueTask DisposeAsync()
        {
            return default;
        }
    }
}
