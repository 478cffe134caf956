/*
 * Renders one form row for a wait node's sleep duration. A FormItem with a label and tooltip holds
 * a numeric input bound to SleepMs. The label and input split the row 10 to 14 columns.
 */
using System;
using AntDesignComponents = AntDesign;
using LorraLia.BehaviorTree.Nodes.Actions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public class WaitNodeEditor : BlazorReactiveComponent<WaitNode>
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AntDesignComponents.FormItem>(0);
        builder.AddAttribute(1, nameof(AntDesignComponents.FormItem.Label), new MarkupString("Sleep amount (ms)"));
        builder.AddAttribute(2, nameof(AntDesignComponents.FormItem.Tooltip), new MarkupString("How long to wait before completing request, 0 means instant"));
        builder.AddAttribute(3, nameof(AntDesignComponents.FormItem.LabelCol), new AntDesign.ColLayoutParam()
        {
            Span = 10
        });
        // The spans 10 and 14 add up to 24, the full width of the Ant Design grid.
        builder.AddAttribute(4, nameof(AntDesignComponents.FormItem.WrapperCol), new AntDesign.ColLayoutParam { Span = 14 });
        builder.AddAttribute(5, ChildContent(delegate
        {
            builder.OpenComponent<AntDesignComponents.InputNumber<double>>(6);
            // A minimum of 0 keeps the input from going negative, and the tooltip says 0 means
            // instant.
            builder.AddAttribute(7, nameof(AntDesignComponents.InputNumber<double>.Min), (double)0);
            builder.AddAttribute(8, nameof(AntDesignComponents.InputNumber<double>.Value), ViewModel.SleepMs);
            // The input works in doubles. Convert.ToInt32 rounds half to even before assigning, so
            // 2.5 becomes 2 and 3.5 becomes 4.
            builder.AddAttribute(9, nameof(AntDesignComponents.InputNumber<double>.ValueChanged), EventCallback.Factory.Create<double>(this, (Action<double>)(x => ViewModel.SleepMs = Convert.ToInt32(x))));
            // This expression names SleepMs as the property the input is bound to.
            builder.AddAttribute(10, "PropertyExpression", (System.Linq.Expressions.Expression<Func<double>>)(() => ViewModel.SleepMs));
            builder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
