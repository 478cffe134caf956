using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.AspNetCore.Components.WebView.Wpf;
using Microsoft.Extensions.Logging.Abstractions;
using TordaLor.Blazor.Prism;
using TordaLor.Blazor.Services;
using Unity;

namespace LorraLia.Tests.UI;

/// <summary>
/// Renders a model through BlazorContentPresenter (the view the repository holds for it) over the services the web
/// view gives (BlazorScreen's), and sends a change to one of its inputs, as a user typing into it does; HtmlRenderer
/// sends no events, so this renderer keeps the change handlers of the rendered elements.
/// </summary>
public sealed class EditorScreen : Renderer
{
    private readonly Dictionary<string, ulong> changeHandlers = new();

    private EditorScreen(IServiceProvider services) : base(services, NullLoggerFactory.Instance)
    {
    }

    public override Dispatcher Dispatcher { get; } = Dispatcher.CreateDefault();

    /// <summary>
    /// The first input whose title is the given text gets the value; returns the model's view as HTML afterwards.
    /// </summary>
    public static Task<string> ChangeAsync(IUnityContainer container, object model, string inputTitle, object value)
    {
        return ChangeAsync(container, typeof(BlazorContentPresenter), new Dictionary<string, object> { { nameof(BlazorContentPresenter.Content), model } }, inputTitle, value);
    }

    /// <summary>
    /// The same for a component rendered with the given parameters.
    /// </summary>
    public static async Task<string> ChangeAsync(IUnityContainer container, Type componentType, Dictionary<string, object> parameters, string inputTitle, object value)
    {
        using var services = new BlazorServiceProvider(BlazorServiceCollection.Instance, container);
        await using var screen = new EditorScreen(services);
        await screen.Dispatcher.InvokeAsync(async () =>
        {
            var component = screen.InstantiateComponent(componentType);
            await screen.RenderRootComponentAsync(screen.AssignRootComponentId(component), ParameterView.FromDictionary(parameters));
            Xunit.Assert.True(screen.changeHandlers.ContainsKey(inputTitle), $"No input titled '{inputTitle}' in [{string.Join(", ", screen.changeHandlers.Keys)}]: " + await BlazorWebViewRenderer.RenderAsync(services, componentType, parameters));
            await screen.DispatchEventAsync(screen.changeHandlers[inputTitle], null, new ChangeEventArgs { Value = value });
        });
        return await BlazorWebViewRenderer.RenderAsync(services, componentType, parameters);
    }

    protected override void HandleException(Exception exception)
    {
        ExceptionDispatchInfo.Capture(exception).Throw();
    }

    protected override Task UpdateDisplayAsync(in RenderBatch renderBatch)
    {
        var frames = renderBatch.ReferenceFrames.Array.Take(renderBatch.ReferenceFrames.Count).ToArray();
        string title = null;
        foreach (var frame in frames)
        {
            if (frame.FrameType == RenderTreeFrameType.Element)
            {
                title = null;
            }
            else if (frame.FrameType == RenderTreeFrameType.Attribute && frame.AttributeName == "title")
            {
                title = frame.AttributeValue as string;
            }
            else if (frame.FrameType == RenderTreeFrameType.Attribute && frame.AttributeName == "onchange" && frame.AttributeEventHandlerId != 0 && title != null)
            {
                changeHandlers.TryAdd(title, frame.AttributeEventHandlerId);
            }
        }

        return Task.CompletedTask;
    }
}
