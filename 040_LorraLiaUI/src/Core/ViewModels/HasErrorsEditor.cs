/*
 * Popup editor for the errors of the edited source, used when that source provides an error
 * provider. A change of Source sets ErrorsController, which drives Errors through Switch, so the
 * list reflects the current controller or a shared empty list. LastError follows the end of that
 * list. Commands clear the controller's errors, close the popup or toggle it. The size fields hold
 * the popup's starting and bounding dimensions.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.ViewModels;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Common;
using TordaLor.Scaffolding;
using TordaLor.Modularity;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Loader.Shared.Api;
using JetBrains.Annotations;
using PropertyBinder;
using Unity;

namespace LorraLia.UI.Core.ViewModels;

public sealed class HasErrorsEditor : AuraPropertiesEditorBase<IHasErrors>, IHasErrorsEditor
{
    /// <summary>
    /// Shared empty list used when there is no controller, so Errors never has to switch to null.
    /// </summary>
    private static readonly IObservableList<ErrorInfo> NoErrors = new SourceList<ErrorInfo>();

    public HasErrorsEditor()
    {
        MinWidth = 300;
        MinHeight = 100;
        MaxWidth = 1200;
        MaxHeight = 800;
        Width = 600;
        Height = 300;

        // A source that is not an IHasErrorProvider leaves ErrorsController null.
        this.WhenAnyValue(x => x.Source)
            .Subscribe(x => ErrorsController = (x as IHasErrorProvider)?.ErrorProvider)
            .AddTo(Anchors);
        Errors = this.WhenAnyValue(x => x.ErrorsController)
            .Select(x => x?.Errors ?? NoErrors)
            .Switch()
            .AsObservableList()
            .AddTo(Anchors);
        Errors.Connect()
            .ToCollection()
            .Subscribe(x => LastError = x.LastOrDefault())
            .AddTo(Anchors);

        ClearCommand = CommandWrapper.Create(() => ErrorsController?.ClearErrors());
        CloseCommand = CommandWrapper.Create(() => IsOpen = false);
        PopupCommand = CommandWrapper.Create(() => IsOpen = !IsOpen);
    }

    public IObservableList<ErrorInfo> Errors { get; }

    public ErrorInfo? LastError { get; private set; }

    public ICommandWrapper ClearCommand { get; }

    public ICommandWrapper CloseCommand { get; }

    public ICommandWrapper PopupCommand { get; }

    public bool IsOpen { get; set; }

    public ICanSetErrors ErrorsController { get; private set; }

    [Dependency]
    public IClock Clock { get; init; }

    public double Width { get; set; }

    public double Height { get; set; }

    public double MaxHeight { get; }

    public double MaxWidth { get; }

    public double MinWidth { get; }

    public double MinHeight { get; }

    public double HorizontalOffset { get; set; }

    public double VerticalOffset { get; set; }
}
