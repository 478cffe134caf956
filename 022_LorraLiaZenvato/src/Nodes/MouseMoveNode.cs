using System;
using System.Collections.Immutable;
using System.Reactive;
using System.Runtime.CompilerServices;
using System.Windows;
using LorraLia.Zenvato.Controls;
using LorraLia.Zenvato.Shared;
using LorraLia.Zenvato.Shared.Extensions;
using LorraLia.Zenvato.Shared.Kernel32Api;
using LorraLia.Zenvato.Shared.Services;
using LorraLia.Zenvato.Shared.User32Api;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Metadata.Services;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Services.Reporting;
using TordaLor;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.Blazor.Services;
using TordaLor.Services;
using TordaLor.StateMachine.Models;
using TordaLor.Wpf.Scaling;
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
            // Attach after storing the id so the registry resolves the newly chosen smoother. The
            // callback raises a change for InputSmoother, so bindings re-read it.
            smootherItemRegistry.AttachTo(value, _ => InputSmoother, _ => RaisePropertyChanged(() => InputSmoother));
        }
    }
}

public sealed record MouseMoveNodeProperties : SendInputNodeProperties
{
    /// <summary>
    /// The default version is taken from the built-in versioning service's mouse move constant.
    /// </summary>
    public override int Version { get; set; } = BuiltInNodeVersioningService.MOUSE_MOVE_NODE_VERSION;
}
