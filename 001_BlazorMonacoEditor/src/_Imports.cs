/*
 * Brings the library's namespaces and the ASP.NET Core component, forms, routing, web and JS
 * interop namespaces into scope, and declares a class whose Execute method does nothing.
 */
#region Using Directives

using BlazorMonacoEditor;
using BlazorMonacoEditor.Interop;
using BlazorMonacoEditor.Roslyn;
using BlazorMonacoEditor.Scaffolding;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

#endregion Using Directives

namespace BlazorMonacoEditor
{
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}
