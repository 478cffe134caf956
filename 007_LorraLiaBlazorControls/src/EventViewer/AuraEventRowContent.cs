/*
 * Renders one log entry as a flex row of three spans: the time, a level indicator button with an
 * eye icon, and the text "sender | message". Each span gets a text-* class taken from the event's
 * level, and Info maps to "primary". The row also writes its own style block, and it calls an
 * optional OnRendered callback after each render. The parent list can use that callback to learn
 * that the row has reached the DOM.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Logging;

#pragma warning disable ASP0006

namespace LorraLia.Blazor.Controls.EventViewer
{
    public class AuraEventRowContent : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Because the markup is added inside every row, each rendered row emits the full style
            // block again.
            __builder.AddMarkupContent(1, StyleConstants);
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "log-row");
            __builder.OpenElement(4, "span");
            // Info becomes "text-primary"; any other level uses its enum name, so Warning gives
            // "text-Warning". The same expression is repeated for the other three class strings.
            __builder.AddAttribute(5, "class", "log-cell log-date text-"+(Item.Event.Loglevel == FluentLogLevel.Info ? "primary" : Item.Event.Loglevel.ToString()));
            // The format has millisecond precision on a 24-hour clock, so 2:03:07.042 PM shows as
            // "14:03:07.042".
            __builder.AddContent(9, Item.Event.Timestamp.ToString("HH:mm:ss.fff"));
            __builder.CloseElement();
            __builder.OpenElement(10, "span");
            __builder.AddAttribute(11, "class", "log-cell text-"+(Item.Event.Loglevel == FluentLogLevel.Info ? "primary" : Item.Event.Loglevel.ToString()));
            // The button only carries the level colour and the eye icon. No click handler is
            // attached here.
            __builder.OpenElement(12, "button");
            __builder.AddAttribute(13, "type", "button");
            __builder.AddAttribute(14, "class", "log-level-indicator text-"+(Item.Event.Loglevel == FluentLogLevel.Info ? "primary" : Item.Event.Loglevel.ToString()));
            __builder.OpenElement(15, "i");
            __builder.AddAttribute(16, "class", "far fa-10x fa-eye");
            __builder.AddAttribute(17, "style", "vertical-align: middle;");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.OpenElement(18, "span");
            __builder.AddAttribute(19, "class", "log-cell log-content text-"+(Item.Event.Loglevel == FluentLogLevel.Info ? "primary" : Item.Event.Loglevel.ToString()));
            __builder.OpenElement(20, "span");
            __builder.AddAttribute(21, "class", "log-content-value");
            // The sender and the event text are joined by " | ", so sender "Core" with text
            // "Started" shows as "Core | Started".
            __builder.AddContent(22, $"{Item.SenderInfo} | {Item.Event.Text}");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }

        /// <summary>
        /// Marked EditorRequired: the parent must supply it, because every line of BuildRenderTree
        /// reads Item.Event.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public EventLogRecord Item { get; set; }

        /// <summary>
        /// Optional; the null-conditional call in OnAfterRender skips it when no callback is set.
        /// </summary>
        [Parameter]
        public Action OnRendered { get; set; }
        
        /// <summary>
        /// The base method runs first, then the callback fires after every render, the first
        /// included.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            OnRendered?.Invoke();
        }
        
        /// <summary>
        /// The level-hidden-* rules hide rows by level when a log-table parent carries that class.
        /// The overlay-message fadeOut animation holds full opacity up to 88% of 4 s, about 3.52 s,
        /// and then fades out over the rest.
        /// </summary>
        private const string StyleConstants = @"
    <style type=""text/css"">
    @import url(""https://fonts.googleapis.com/css?family=Open+Sans"");
a, a:hover, a:visited { text-decoration: none; }
body {
  background: #fff;
  margin: 0;
  padding: 0;
  height: 100%;
  font-size: 12px;
}
p { margin: 0; }
.log-table {
      display: flex;
    font-family: ""Menlo"", monospace;
    font-size: 12px;
    width: 100%;
    text-align: left;
    word-wrap: break-word;
    white-space: nowrap;
    table-layout: fixed;
    border-collapse: separate;
    border-spacing: 5px;
}
.log-row {
  display: flex;
    font-family: ""Menlo"", monospace;
    font-size: 12px;
    width: 100%;
    text-align: left;
    word-wrap: break-word;
    white-space: nowrap;
    table-layout: fixed;
    border-collapse: separate;
    border-spacing: 5px;
}
.log-row div:last-child {
  padding-right: 0px;
}
.log-cell, .log-row span {
  padding-right: 5px;
}
.log-date { text-align: center }
.log-content {color: inherit; overflow-x: hidden; white-space: nowrap; }
.log-content-object { color: #d5d5d5; }
.log-content-value { color: inherit; }
.log-level-indicator {
  background: transparent;
  width: 0.5em;
  cursor: default;
  border: none;
}
.log-level-indicator:focus{
  outline:0px;
}
.log-clear-button {
  display: flex;
  align-items: flex-end;
}
.log-table.level-hidden-Info .log-Info,
.log-table.level-hidden-Trace .log-Trace,
.log-table.level-hidden-Debug .log-Debug,
.log-table.level-hidden-Warning .log-Warning,
.log-table.level-hidden-Error .log-Error,
.log-table.level-hidden-Critical .log-Critical,
.log-table.level-hidden-None .log-Info,
.log-table.level-hidden-Critical .log-None,
.log-table.level-hidden-Error .log-None,
.log-table.level-hidden-Warning .log-None,
.log-table.level-hidden-Debug .log-None {display: none;}
.no-item-selected { display: block; margin: 12px; }
.log-content > button {
  border: none;
  background: transparent;
  color: green;
  padding: 0px;
  margin: 0px;
  outline: none;
  cursor: pointer;
  show-outline: none;
}
.log-content > button:focus, .log-content button:active { outline: none; border: none; }
.but-clos { color: #f00; }
.but-clos:hover { color: #fff; background-color: #f00; }
.overlay-message {
    position: fixed;
    left: 50%;
    transform: translate(-50%, -50%);
    bottom: 5%;
    padding: .5rem;
    margin: .5rem;
    color: #fff;
    background: #2646d9;
    border: 0;
    border-radius: .25rem;
    font-size: 0.8em;
    -webkit-animation: fadeOut 4s cubic-bezier(0.25, 0.1, 0.27, 0.97);
    animation: fadeOut 4s cubic-bezier(0.25, 0.1, 0.27, 0.97);
}
@keyframes fadeIn {
  0% { opacity: 0; z-index: -1; }
  100% { opacity: 1; }
}
@keyframes fadeOut {
  0%, 88% { opacity: 1; visibility: visible;z-index: 2147483647; }
  100% { opacity: 0; visibility: hidden;z-index: -1; }
}
.copy-success { display: block; position: fixed; width: 100%; bottom: 1.4rem; left: 0; background-color: #2646d9; color: #fff; text-align: center; z-index: 2147483647; }
    </style>";
    }
}
