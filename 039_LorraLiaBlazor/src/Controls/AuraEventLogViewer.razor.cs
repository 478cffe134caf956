/*
 * Renders a scrollable event-log panel: a toolbar row of three dropdowns sits above a table whose
 * rows come from Blazor's Virtualize component, fed with a snapshot of the view model's EventLog.
 * Each LogRecord becomes one row showing its id, timestamp, a link to its context, active flag,
 * duration, colour-coded level and message text. ToBootstrapClass is called while each row is
 * built to pick the level's text colour, and OnParametersSet subscribes to AutoScroll changes. The
 * TypeInference helper lets the Virtualize item type be inferred from the list passed in.
 */
#pragma warning disable 1591
using System;
using System.Linq;
using System.Threading.Tasks;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls
{
    public partial class AuraEventLogViewer : TordaLor.Blazor.BlazorReactiveComponent<AuraEventLogViewerViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Builds the whole panel on each render. The integer passed to every builder call is a
        /// sequence number that Blazor's diffing uses to match output between renders, so each must
        /// stay fixed and unique within its method, and new elements need fresh numbers rather than
        /// renumbered old ones.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The outer flex column stretches its children to full width, and the 10vh minimum
            // keeps the panel from collapsing to nothing inside a short container.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "d-flex flex-column align-items-stretch p-2 h-100");
            __builder.AddAttribute(2, "style", "min-height: 10vh");
            __builder.AddMarkupContent(3, "\n    ");
            // Toolbar row holding three select elements; flex-shrink-1 lets it give up space to
            // the table below it.
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "gx-1 d-flex flex-shrink-1");
            __builder.OpenElement(6, "select");
            __builder.AddAttribute(7, "class", "form-select");
            __builder.AddAttribute(8, "aria-label", "Default select example");
            __builder.AddMarkupContent(9, "<option selected>Filter</option>\n            <option value=\"1\">One</option>\n            <option value=\"2\">Two</option>\n            <option value=\"3\">Three</option>\n        ");
            __builder.CloseElement();
            __builder.AddMarkupContent(10, "\r\n        ");
            __builder.OpenElement(11, "select");
            __builder.AddAttribute(12, "class", "form-select");
            __builder.AddAttribute(13, "aria-label", "Default select example");
            __builder.AddMarkupContent(14, "<option selected>Filter</option>\n            <option value=\"1\">One</option>\n            <option value=\"2\">Two</option>\n            <option value=\"3\">Three</option>\n        ");
            __builder.CloseElement();
            __builder.AddMarkupContent(15, "\r\n        ");
            __builder.OpenElement(16, "select");
            __builder.AddAttribute(17, "class", "form-select");
            __builder.AddAttribute(18, "aria-label", "Default select example");
            __builder.AddMarkupContent(19, "<option selected>Filter</option>\n            <option value=\"1\">One</option>\n            <option value=\"2\">Two</option>\n            <option value=\"3\">Three</option>\n        ");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(20, "\n    ");
            // flex-grow-1 makes this area take all remaining height, and the forced vertical
            // scroll keeps a long log inside the panel instead of growing the page.
            __builder.OpenElement(21, "div");
            __builder.AddAttribute(22, "class", "flex-grow-1");
            __builder.AddAttribute(23, "style", "overflow-y:scroll!important;");
            __builder.AddContent(24, "\r\n        ");
            // ToList() copies EventLog into a new list on every render, which gives Virtualize the
            // ICollection it needs and a snapshot that stays fixed while rows are laid out;
            // Virtualize then builds rows only for the items in view.
            __Blazor.LorraLia.Blazor.Controls.AuraEventLogViewer.TypeInference.CreateVirtualize_0(__builder, 25, 26, "table class=\"table table-sm table-striped table-dark\" style=\"table-layout:fixed;\"", 27, 
            DataContext.EventLog.ToList()
            , 28, (__builder2) => {
                // Header fragment: widths are percentages of a fixed-layout table, Message takes
                // whatever is left, and the last column is a fixed 50px for the menu icon.
                __builder2.OpenElement(29, "thead");
                __builder2.OpenElement(30, "tr");
                __builder2.AddMarkupContent(31, @"<th scope=""col"" style=""width:5%"">#</th>
                        <th scope=""col"" style=""width:12%"">Time</th>
                        <th scope=""col"" style=""width:10%"">Aura</th>
                        <th scope=""col"" style=""width:10%"">Active </th>
                        <th scope=""col"" style=""width:10%"">Duration</th>
                        <th scope=""col"" style=""width:8%"">LogLevel</th>
                        <th scope=""col"">Message</th>
                        <th scope=""col"" style=""width: 50px""></th>
                    ");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(32, "\r\n        ");
            }
            , 33, (log) => (__builder2) => {
                // Row template, called once per visible LogRecord; hidden overflow and word
                // wrapping keep long values inside the fixed-width cells.
                __builder2.OpenElement(34, "tr");
                __builder2.AddAttribute(35, "style", "overflow:hidden;word-wrap: break-word");
                __builder2.AddMarkupContent(36, "\n                        ");
                __builder2.OpenElement(37, "th");
                __builder2.AddAttribute(38, "class", "text-truncate");
                __builder2.AddAttribute(39, "scope", "row");
                // Id is the running number given when the LogRecord was constructed, so it shows
                // construction order, not the row's position in the list.
                __builder2.AddContent(40, 
                 log.Id
                );
                __builder2.CloseElement();
                __builder2.AddMarkupContent(41, "\n                        ");
                __builder2.OpenElement(42, "td");
                __builder2.AddAttribute(43, "class", "text-truncate");
                __builder2.AddContent(44, 
                           log.Event.Timestamp
                );
                __builder2.CloseElement();
                __builder2.AddMarkupContent(45, "\n                        ");
                __builder2.OpenElement(46, "td");
                __builder2.AddAttribute(47, "class", "text-truncate");
                __builder2.OpenElement(48, "a");
                // Context may be null; the null-conditional then yields null for both the href and
                // the link text, giving an empty link instead of throwing.
                __builder2.AddAttribute(49, "href", 
                                             log.Event.Context?.FullPath
                );
                __builder2.AddAttribute(50, "class", "link-info");
                __builder2.AddContent(51, 
                                                                                  log.Event.Context?.Name
                );
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(52, "\n                        ");
                __builder2.OpenElement(53, "td");
                __builder2.AddAttribute(54, "class", "text-truncate");
                __builder2.AddMarkupContent(55, "<img width=\"20\" height=\"20\" style=\"vertical-align:top\" src=\"/img/eye-tiny16.ico\"/> ");
                // IsActive is nullable, so this cell is empty when the context is not an aura
                // context and shows True or False otherwise.
                __builder2.AddContent(56, 
                                                                                log.IsActive
                );
                __builder2.CloseElement();
                __builder2.AddMarkupContent(57, "\n                        ");
                __builder2.OpenElement(58, "td");
                __builder2.AddAttribute(59, "class", "text-truncate");
                __builder2.AddContent(60, 
                           log.Event.Duration
                );
                __builder2.CloseElement();
                __builder2.AddMarkupContent(61, "\n");
                __builder2.OpenElement(62, "td");
                __builder2.AddAttribute(63, "class", "text-truncate");
                __builder2.OpenElement(64, "span");
                // The class comes from ToBootstrapClass, so the level name is coloured; for
                // example Warn gives text-warning.
                __builder2.AddAttribute(65, "class", 
                           ToBootstrapClass(log.Event.Loglevel)
                );
                __builder2.AddContent(66, "\n                                ");
                __builder2.AddContent(67, 
                                 log.Event.Loglevel.ToString()
                );
                __builder2.AddMarkupContent(68, "\n                            ");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(69, "\n                        ");
                __builder2.OpenElement(70, "td");
                __builder2.AddAttribute(71, "style", "word-break: break-all;");
                // break-all lets unbroken text such as long paths wrap inside the Message column
                // instead of spilling out.
                __builder2.AddContent(72, 
                                log.Event.Text
                );
                __builder2.CloseElement();
                __builder2.AddMarkupContent(73, "\n                        ");
                // Last cell is fixed markup with a menu icon, the same for every row.
                __builder2.AddMarkupContent(74, "<td style=\"position: relative;float: right;\" class=\"context-menu\"><span class=\"material-icons-outlined link-primary\">menu</span></td>\r\n                    ");
                __builder2.CloseElement();
            }
            );
            __builder.AddMarkupContent(75, "\r\n    ");
            __builder.CloseElement();
            __builder.AddMarkupContent(76, "\n");
            __builder.CloseElement();
        }
        #pragma warning restore 1998

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Runs each time parameters are set; AddTo(Anchors) ties the subscription to the
        // component's Anchors so it is released together with them.
        this.WhenAnyProperty(x => x.AutoScroll).Subscribe(x => { }).AddTo(Anchors);
    }


    /// <summary>
    /// Maps a log level to the text colour class used in the LogLevel cell; Debug, and any level
    /// not listed, falls back to text-light.
    /// </summary>
    public string ToBootstrapClass(FluentLogLevel logLevel)
    {
        switch (logLevel)
        {
            case FluentLogLevel.Debug: return "text-light";
            case FluentLogLevel.Info: return "text-success";
            case FluentLogLevel.Warn: return "text-warning";
            case FluentLogLevel.Error: return "text-error";
            case FluentLogLevel.Fatal: return "text-danger";
            default: return "text-light";
        }
    }
    }
}
#pragma warning restore 1591
namespace __Blazor.LorraLia.Blazor.Controls.AuraEventLogViewer
{
    /// <summary>
    /// Lets C# infer Virtualize's TItem from the collection argument, because the item type is not
    /// written in the markup.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// Opens a Virtualize&lt;TItem&gt; component, sets its four parameters in order, each with
        /// a sequence number supplied by the caller, then closes it.
        /// </summary>
        public static void CreateVirtualize_0<TItem>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, global::System.Collections.Generic.ICollection<TItem> __arg1, int __seq2, global::Microsoft.AspNetCore.Components.RenderFragment __arg2, int __seq3, global::Microsoft.AspNetCore.Components.RenderFragment<TItem> __arg3)
        {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Web.Virtualization.Virtualize<TItem>>(seq);
        __builder.AddAttribute(__seq0, "DivElementClass", __arg0);
        __builder.AddAttribute(__seq1, "Items", __arg1);
        __builder.AddAttribute(__seq2, "Header", __arg2);
        __builder.AddAttribute(__seq3, "ChildContent", __arg3);
        __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
