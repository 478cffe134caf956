using LorraLia.Shared.Services;

namespace LorraLia.Zenvato.Nodes;

/// <summary>
/// Key-press step: its settings (key, down/up events, press duration, counters) are those of its properties,
/// loaded and saved through SendInputNode.
/// </summary>
[AuraEntity(Name = "Key Press")]
public sealed class KeyPressActionNode : SendInputNode<KeyPressActionNodeProperties>
{
}
