/*
 * Editor over an IComplexPositionModel, built on the aura properties editor base. It exposes a
 * link editor, a set of reset commands and a region-setting command for a view to bind to, plus a
 * window handle that the caller sets.
 */
using System.ComponentModel.DataAnnotations;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Shared.Model;
using LorraLia.Shared.ViewModels;
using JetBrains.Annotations;
using TordaLor.Native;
using TordaLor.Services;
using Guard = TordaLor.Guard;

namespace LorraLia.Controls.Models;

public sealed class ComplexPositionEditor : AuraPropertiesEditorBase<IComplexPositionModel>, IComplexPositionEditor
{
    public IAuraListStateEvaluatorEditor LinkEditor { get; }

    public ICommand ResetCommand { get; }
    
    public ICommand ResetAnchorCommand { get; }
    
    public ICommand ResetOffsetCommand { get; }
    
    public ICommand ResetOffsetLocationCommand { get; }
    
    public ICommand ResetOffsetSizeCommand { get; }

    public ICommand SetRegionCommand { get; }

    /// <summary>
    /// The only member with a public setter, so the owner assigns the target window after
    /// construction.
    /// </summary>
    public IWindowHandle TargetWindow { get; set; }
}
