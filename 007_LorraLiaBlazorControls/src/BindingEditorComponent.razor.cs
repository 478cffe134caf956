/*
 * Edits the binding of one property on the object that an IAuraBindingsEditor is editing.
 * OnParametersSet resolves the property from the TargetProperty expression, stores its metadata
 * and current value, and picks the one binding that matches a generated identifier as
 * SourceBinding. After the first render, OnFirstAfterRender looks in the editor's current group
 * for a binding on the same property whose defaults include SourceBinding, and may replace the
 * binding with a sibling chosen by CalculatePathDifference. ResetToDefault and that search both
 * read SourceBinding, so they depend on OnParametersSet having run past its early return.
 */
using System.Linq.Expressions;
using AntDesign;
using AntDesign.TableModels;
using LorraLia.Blazor.Components.Metatypes;
using LorraLia.Shared;
using LorraLia.Shared.Bindings;
using LorraLia.Shared.Controls;
using LorraLia.Shared.MetaTypes;
using LorraLia.Shared.Presets;
using LorraLia.Shared.ProcessManagement;
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls.Primitives;
using TordaLor.Blazor.Services;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls;

public partial class BindingEditorComponent<TValue> : BlazorReactiveComponent
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }
    
    [Parameter]
    public Expression<Func<TValue>> TargetProperty { get; set; }
    
    [Parameter]
    public bool IsReadOnly { get; set; }
    
    [Parameter]
    public string ContainerClass { get; set; }
    
    [Parameter]
    public string ButtonClass { get; set; }

    [Inject]
    public IAuraBindingsEditor Editor { get; init; }
    
    [Inject]
    public IBlazorContextMenuService BlazorContextMenuService { get; init; }

    /// <summary>
    /// Each read builds a new wrapper, because both command properties are expression-bodied.
    /// </summary>
    public ICommandWrapper ResetToDefaultCommand => CommandWrapper.Create(ResetToDefault);
    /// <summary>
    /// Passing null as the value clears the binding for this property on BindingSource.
    /// </summary>
    public ICommandWrapper RemoveBindingCommand => CommandWrapper.Create(() => Editor.Set(BindingSource.Id, TargetPropertyPath, null));

    /// <summary>
    /// Null when there is no editor, no editable target, or the target is not an IAuraObject.
    /// </summary>
    public IAuraObject BindingSource => Editor?.EditableTarget?.Target as IAuraObject;

    public IAuraReactiveBinding SourceBinding { get; private set; }

    public BindablePropertyInfo TargetPropertyInfo { get; private set; }

    /// <summary>
    /// Name of the property picked by the TargetProperty expression; FieldTestId and every
    /// Editor.Set call use it as the property key.
    /// </summary>
    public string TargetPropertyPath => TargetProperty?.Unbind().AsPropertySelector().Name;

    public string FieldTestId => TargetPropertyPath;

    private void ResetToDefault()
    {
        // Single throws unless SourceDefaults holds exactly one entry.
        Editor.Set(BindingSource.Id, TargetPropertyPath, SourceBinding.SourceDefaults.Single());
    }
    
    protected override void OnParametersSet()
    {
        // Skips all setup unless the editor is an EyeItemBindingEditor with a target and
        // TargetProperty is set, so earlier values stay in place.
        if (Editor is not EyeItemBindingEditor eyeItemEditor || Editor.EditableTarget?.Target == null || TargetProperty == null)
        {
            return;
        }

        var propertySelector = TargetProperty.Unbind().AsPropertySelector();
        var target = Editor.EditableTarget.Target;
        
        // Matches the selector by reference across the target's meta type and its interfaces;
        // First throws if none of them declares it.
        var property = (from t in target.GetMetaType().AsCompatibilityEnumerable(includeInterfaces: true)
            from p in t.GetProperties()
            where ReferenceEquals(p, propertySelector)
            select (t, p)).First();
        
        TargetPropertyInfo = new BindablePropertyInfo()
        {
            DeclaringType = property.t,
            Property = property.p,
        };
        DefaultValue = (TValue)property.p.GetValue(target);

        // Joins id, type name and property path with hyphens, then passes the result through
        // MakeValidIdentifier.
        var choice = NamingUtils.MakeValidIdentifier(string.Join("-", BindingSource.Id, target.GetType().GetFirstCompatibleType().FullName, TargetPropertyPath));
        // Single requires exactly one binding factory to return non-null for this identifier; that
        // factory is then called again to produce the binding.
        SourceBinding = eyeItemEditor.EditableTarget.GetBindings().Single(x => x.Invoke(choice, BindingSource.Id, TargetPropertyPath) != null)(choice, BindingSource.Id, TargetPropertyPath);
    }

    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        // Only the first render runs the binding search; later renders go to the base
        // implementation.
        return firstRender ? OnFirstAfterRender() : base.OnAfterRenderAsync(firstRender);
    }

    private async Task OnFirstAfterRender()
    {
        await Sleep(5);
        var currentGroup = Editor.CurrentGroup;
        // Keeps group bindings that have a source object, target this object's type and property,
        // and list SourceBinding among their defaults.
        var matchedParent =
            from u in currentGroup.GetBindings()
            let source = u.GetSourceObject()
            where source != null
            let sourceDefaults = u.GetSourceDefaults().GetArray()
            let collectionProvider = source is ISourceCollectionProvider sourceCollectionProvider ? sourceCollectionProvider : null
            where u.To.TargetType.IsInstanceOfType(BindingSource) &&
                  u.To.TargetProperty == TargetProperty.Unbind().AsPropertySelector().Name
            where sourceDefaults.Contains(SourceBinding)
            select (source, sourceDefaults, collectionProvider, u);
        var filterParents = matchedParent.ToArray();

        var candidate = filterParents.FirstOrDefault();
        // With no matching group binding the current binding is left unchanged.
        if (candidate == default)
        {
            return;
        }

        if (candidate.collectionProvider != null)
        {
            // A source that provides a collection is tried first, with its own defaults as
            // candidates.
            var relationCandidate = candidate.collectionProvider.GetSourceDefaults().Select(x => (x, CalculatePathDifference(x, SourceBinding))).Where(x => x.Item2.HasValue).MinBy(x => x.Item2!.Value.diffDegree).FirstOrDefault();
            if (relationCandidate.x != null)
            {
                Editor.Set(BindingSource.Id, TargetPropertyPath, relationCandidate.x);
                return;
            }
        }

        // Otherwise the matched binding's defaults are searched the same way.
        var aliasCandidate = candidate.sourceDefaults.Select(x => (x, CalculatePathDifference(x, SourceBinding))).Where(x => x.Item2.HasValue).MinBy(x => x.Item2!.Value.diffDegree).FirstOrDefault();
        if (aliasCandidate.x != null)
        {
            Editor.Set(BindingSource.Id, TargetPropertyPath, aliasCandidate.x);
            return;
        }
    }
    
    /// <summary>
    /// Returns source's first path segment with degree 10 when both ids end in the same segment but
    /// start with different ones, and null when the last segments differ or the first ones match.
    /// For segments [a, x] and [b, x] the result is (a, 10).
    /// </summary>
    private (string part, int diffDegree)? CalculatePathDifference(IAuraReactiveBinding source, IAuraReactiveBinding target)
    {
        var sourceTypeMatch = VirtualPath.Parse(source.Id).Last();
        var targetTypeMatch= VirtualPath.Parse(target.Id).Last();
        if (sourceTypeMatch.Id != targetTypeMatch.Id)
        {
            return null;
        }

        var sourceName = VirtualPath.Parse(source.Id).Take(1).First();
        var targetName = VirtualPath.Parse(target.Id).Take(1).First();
        if (sourceName.Id != targetName.Id)
        {
            return (sourceName.Id, 10);
        }

        return null;
    }
}
