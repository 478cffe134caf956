using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Logging;

namespace LorraLia.NetworkAuras.Triggers.MessageSubscription;

[BlazorView(DataContextType = typeof(MessageSubscriptionTriggerViewModel))]
public partial class MessageSubscriptionTriggerComponent : BlazorReactiveComponent
{
}
