/*
 * Properties editor for an aura list state evaluator, adding add-button text, link visibility and
 * open-state settings.
 */
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.ViewModels;

public interface IAuraListStateEvaluatorEditor : IAuraPropertiesEditor<IAuraListStateEvaluator>
{
    string AddAuraButtonText { get; set; }

    bool ShowLinks { get; set; }

    bool IsOpen { get; set; }
}
