/*
 * Blazor editor component over an IHasVariables data context, with an injected notification
 * service, a compact-layout flag, and read-only state for listing variable names and adding a
 * variable.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using AntDesign;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Variables;
using Microsoft.AspNetCore.Components;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls;

public partial class VariablesEditor : BlazorReactiveComponent<IHasVariables>
{
    [Inject]
    protected INotificationService NotificationService { get; init; }
    
    [Parameter]
    public bool IsCompact { get; set; }
    
    public DateTime Now { get; }

    public TimeSpan ThrottlingPeriod { get; }

    /// <summary>
    /// DynamicData cache whose keys and values are both strings.
    /// </summary>
    public IObservableCache<string, string> VariableNames { get; }

    public bool IsInAddMode { get; }

    public string NewVariableName { get; }

    public string NewVariableValue { get;  }
}
