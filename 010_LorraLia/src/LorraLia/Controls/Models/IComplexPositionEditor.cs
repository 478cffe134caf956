/*
 * Declares the contract of a properties editor over an IComplexPositionModel, exposing a nested
 * list-state evaluator editor, five reset commands and a settable window handle.
 */
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using LorraLia.Shared.ViewModels;
using JetBrains.Annotations;
using TordaLor.Bindings;
using TordaLor.Native;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace LorraLia.Controls.Models
{
    public interface IComplexPositionEditor: IAuraPropertiesEditor<LorraLia.Shared.Model.IComplexPositionModel>
    {
        IAuraListStateEvaluatorEditor LinkEditor { get; }

        ICommand ResetCommand { get; }

        ICommand ResetAnchorCommand { get; }

        ICommand ResetOffsetCommand { get; }

        ICommand ResetOffsetLocationCommand { get; }

        ICommand ResetOffsetSizeCommand { get; }

        /// <summary>
        /// The only settable member; everything else is read-only to callers.
        /// </summary>
        IWindowHandle TargetWindow { get; set; }
    }
}
