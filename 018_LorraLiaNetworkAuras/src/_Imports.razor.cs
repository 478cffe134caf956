using LorraLia.NetworkAuras.Actions.SendMessage;
using LorraLia.NetworkAuras.Defaults;
using LorraLia.NetworkAuras.Triggers.MessageSubscription;
using TordaLor.Logging;

using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
