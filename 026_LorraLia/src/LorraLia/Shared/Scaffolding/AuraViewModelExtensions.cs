/*
 * Queries an aura's model children by kind: trigger models unwrapped to their triggers, overlays,
 * and actions split by action type. It also turns a live aura collection into a live change set
 * narrowed to one type. The ExtractChildrenOfType overloads chain: the collection form converts to
 * a change set, the change-set form casts each item with as and drops nulls, and the IAura form
 * binds the result into a read-only collection. GetModelSafe substitutes a shared placeholder
 * model when Model is null.
 */
using System.Collections.ObjectModel;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Triggers;
using TordaLor.Blazor.Scaffolding;

namespace LorraLia.Shared.Scaffolding;

public static class AuraViewModelExtensions
{
    public static IEnumerable<IAuraTrigger> GetTriggers(this IAura aura)
    {
        return aura.Model.Children.Items.OfType<AuraTriggerModel>().Select(x => x.Trigger);
    }

    public static IEyeAuraModel GetModelSafe(this IAura aura)
    {
        return aura.Model ?? NotSetEyeAuraModel.Instance;
    }

    public static IEnumerable<IAuraTrigger> GetEnablingConditions(this IAura aura)
    {
        return aura.Model.Children.Items.OfType<AuraTriggerModel>().Where(x => x.ConditionType == AuraTriggerConditionType.EnablingCondition).Select(x => x.Trigger);
    }
    
    public static IEnumerable<IAuraOverlay> GetOverlays(this IAura aura)
    {
        return aura.Model.Children.Items.OfType<IAuraOverlay>();
    }
    
    public static IEnumerable<IAuraAction> GetOnEnterActions(this IAura aura)
    {
        return aura.Model.Children.Items.OfType<IAuraAction>().Where(x => x.ActionType == AuraActionTypeEnum.OnEnter);
    }
        
    public static IEnumerable<IAuraAction> GetWhileActiveActions(this IAura aura)
    {
        return aura.Model.Children.Items.OfType<IAuraAction>().Where(x => x.ActionType == AuraActionTypeEnum.WhileActive);
    }
        
    public static IEnumerable<IAuraAction> GetOnExitActions(this IAura aura)
    {
        return aura.Model.Children.Items.OfType<IAuraAction>().Where(x => x.ActionType == AuraActionTypeEnum.OnExit);
    }
    
    public static IDisposable ExtractChildrenOfType<T>(
        this IAura aura,
        out ReadOnlyObservableCollection<T> children) where T : class
    {
        // Dispose the returned subscription to stop updating children. The cast needs
        // aura.Children to be a ReadOnlyObservableCollection<IAura> at runtime, else it throws
        // InvalidCastException.
        return ((ReadOnlyObservableCollection<IAura>)aura.Children)
            .ExtractChildrenOfType<T>()
            .Bind(out children)
            .Subscribe();
    }
    
    public static IObservable<IChangeSet<T>> ExtractChildrenOfType<T>(
        this IObservable<IChangeSet<IAura>> auras) where T : class
    {
        // Items that are not T become null in the first Transform and are removed by Filter. The
        // last Transform only removes the nullable annotation.
        return auras.AutoRefresh()
            .Transform(x => x as T)
            .Filter(x => x != null)
            .Transform(x => x!);
    }
    
    public static IObservable<IChangeSet<T>> ExtractChildrenOfType<T>(
        this ReadOnlyObservableCollection<IAura> auras) where T : class
    {
        return auras
            .ToObservableChangeSet()
            .ExtractChildrenOfType<T>();
    }
}
