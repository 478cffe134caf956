using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Logging;

namespace LorraLia.NetworkAuras.Defaults;

[BlazorView(DataContextType = typeof(ChannelIdVariableEditor))]
public partial class ChannelIdVariableEditorComponent : BlazorReactiveComponent
{
}
