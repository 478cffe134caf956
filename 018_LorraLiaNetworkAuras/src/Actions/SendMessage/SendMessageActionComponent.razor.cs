using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Logging;

namespace LorraLia.NetworkAuras.Actions.SendMessage;

[BlazorView(DataContextType = typeof(SendMessageActionViewModel))]
public partial class SendMessageActionComponent : BlazorReactiveComponent
{
}
