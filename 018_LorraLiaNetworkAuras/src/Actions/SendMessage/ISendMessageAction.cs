/*
 * Describes an aura action that holds settable message text and the identifier of its target
 * channel.
 */
using DynamicData;
using LorraLia.NetworkAuras.Services;
using LorraLia.Shared.Actions;
using TordaLor.Bindings;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.NetworkAuras.Actions.SendMessage;
public interface ISendMessageAction : IAuraAction
{
       string Text { get; set; }
       string ChannelId { get; set; }
}
