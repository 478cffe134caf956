/*
 * A mouse-move input node whose properties record carries an input smoother id. Setting that id
 * writes it into the node's own configuration and then attaches the id through the smoother
 * registry, passing a callback that raises change notification for InputSmoother.
 */
using System;
using System.Collections.Immutable;
using System.Reactive;
using System.Runtime.CompilerServices;
using System.Windows;
using LorraLia.Zenvato.Controls;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;
using ValueType = System.ValueType;

namespace LorraLia.Zenvato.Nodes;

[AuraEntity(Name = "Mouse Move")]
public sealed partial class MouseMoveNode : SendInputNode<MouseMoveNodeProperties>
{
    [AuraProperty]
    public string InputSmootherId 
    {
        get => OwnConfiguration.InputSmootherId;
        set 
        {
            OwnConfiguration.InputSmootherId = value;
            // Runs on every set, even when the value is unchanged. The last callback raises change
            // notification for InputSmoother, not for InputSmootherId.
            smootherItemRegistry.AttachTo(value, _ => InputSmoother, _ => RaisePropertyChanged(() => InputSmoother));
        }
    }
}

public sealed record MouseMoveNodeProperties : SendInputNodeProperties
{
    /// <summary>
    /// New instances start at the built-in mouse-move version constant. The setter lets a loaded
    /// value replace it.
    /// </summary>
    public override int Version { get; set; } = BuiltInNodeVersioningService.MOUSE_MOVE_NODE_VERSION;

    public string InputSmootherId { get; set; }
}
