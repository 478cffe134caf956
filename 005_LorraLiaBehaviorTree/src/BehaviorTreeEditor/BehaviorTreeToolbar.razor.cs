/*
 * Builds a horizontal Ant Design toolbar with three text buttons. One toggles the behavior tree
 * selector, and the other two play and stop through the view model. Each button's parameters are
 * gathered in a RenderFragmentParameterDictionary and applied with AddMultipleAttributes. The
 * Disabled state of Play and Stop comes from CanPlay and CanStop.
 */
using System;
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Scaffolding;
using AC = AntDesign;
namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

public class BehaviorTreeToolbar : BlazorReactiveComponent<IReactiveBehaviorTreeEditor>
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AC::Space>(0);
        builder.AddAttribute(1, nameof(AC::Space.Direction), SpaceDirection.Horizontal);
        // The child content delegate writes into the same builder and carries the sequence numbers
        // on from 3.
        builder.AddAttribute(2, ChildContent(delegate
        {
            var openRuleButtonAttributes = new RenderFragmentParameterDictionary()
            {
                { nameof(AC::Button.Type), ButtonType.Text },
                { "OnClick", ViewModel.ToggleBehaviorTreeSelector() },
                { "ChildContent", Icon("FullscreenOutlined") }
            };
            builder.OpenComponent<AC::Button>(3);
            builder.AddMultipleAttributes(4, openRuleButtonAttributes);
            builder.CloseComponent();

            var playButtonAttributes = new RenderFragmentParameterDictionary
                {
                    {nameof(AC::Button.Type), ButtonType.Text}, {"ChildContent", Icon("CaretRight")}
                }
                .WithValue("OnClick", Callback(HandleAsync(ViewModel.Play)))
                .WithValue("Disabled", FuncBool(ViewModel.CanPlay));

            builder.OpenComponent<AC::Button>(5);
            builder.AddMultipleAttributes(6, playButtonAttributes);
            builder.CloseComponent();

            var stopButtonAttributes = new RenderFragmentParameterDictionary
                {
                    {nameof(AC::Button.Type), ButtonType.Text}, {"ChildContent", Icon("Stop")}
                }
                .WithValue("OnClick", Callback(HandleAsync(ViewModel.Stop)))
                .WithValue("Disabled", FuncBool(ViewModel.CanStop));

            builder.OpenComponent<AC::Button>(7);
            builder.AddMultipleAttributes(8, stopButtonAttributes);
            builder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
