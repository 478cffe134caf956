/*
 * Declares a node registered as an entity named "Mouse Move" that exposes a settable
 * input-smoother identifier and pairs with a versioned properties record. It also declares a
 * reactive component typed on that node and registered under the behavior-tree icon view key. Two
 * enums for text-sending options are serialized to JSON as strings.
 */
namespace LorraLia.Zenvato.Nodes.MouseMove
{
    [global::LorraLia.Shared.Services.AuraEntityAttribute(Name = "Mouse Move")]
    public sealed class MouseMoveNode : global::LorraLia.Zenvato.Nodes.MouseMove.SendInputNode<global::LorraLia.Zenvato.Nodes.MouseMove.MouseMoveNodeProperties>
    {
        [global::LorraLia.Shared.Model.AuraPropertyAttribute()]
        public string InputSmootherId { get; set; }
    }

    public sealed record MouseMoveNodeProperties : global::LorraLia.Zenvato.Nodes.MouseMove.SendInputNodeProperties
    {
        /// <summary>
        /// Overrides the base record's Version as a plain settable int, so its value comes only
        /// from whatever assigns or deserializes it.
        /// </summary>
        public override int Version { get; set; }
    }
}

namespace LorraLia.Zenvato.Nodes.MouseMove
{
    /// <summary>
    /// Registered under the view key "BehaviorTreeNodeIconTemplate", with MouseMoveNode as its
    /// generic model type.
    /// </summary>
    [global::TordaLor.Blazor.Services.BlazorViewAttribute(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
    public class MouseMoveNodeIcon : global::TordaLor.Blazor.BlazorReactiveComponent<global::LorraLia.Zenvato.Nodes.MouseMove.MouseMoveNode>
    {
    }
}

namespace LorraLia.Zenvato.Actions.SendText
{
    /// <summary>
    /// StringEnumConverter writes the EnumMember value instead of the number, so Selected is
    /// written as "Selected" rather than 2.
    /// </summary>
    [global::Newtonsoft.Json.JsonConverterAttribute(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum KeyboardLayoutMode
    {
        [global::System.Runtime.Serialization.EnumMember(Value = "AutoDetect")]
        [global::System.ComponentModel.Description("Auto-detect")]
        AutoDetect = 0,
        [global::System.Runtime.Serialization.EnumMember(Value = "Current")]
        [global::System.ComponentModel.Description("Use current")]
        Current = 1,
        [global::System.Runtime.Serialization.EnumMember(Value = "Selected")]
        [global::System.ComponentModel.Description("Switch to selected")]
        Selected = 2,
    }
    /// <summary>
    /// Serialized the same way as KeyboardLayoutMode; for example, ShiftInsert is written as
    /// "ShiftInsert".
    /// </summary>
    [global::Newtonsoft.Json.JsonConverterAttribute(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum SendTextMethod
    {
        [global::System.Runtime.Serialization.EnumMember(Value = "SendChars")]
        [global::System.ComponentModel.Description("Send each character individually")]
        SendChars = 0,
        [global::System.Runtime.Serialization.EnumMember(Value = "ControlV")]
        [global::System.ComponentModel.Description("Paste via Clipboard - send Control+V")]
        ControlV = 1,
        [global::System.Runtime.Serialization.EnumMember(Value = "ShiftInsert")]
        [global::System.ComponentModel.Description("Paste via Clipboard - send Shift+Insert")]
        ShiftInsert = 2,
    }
}
