/*
 * Extension methods that create on-screen canvas objects (a rectangle, an HTML object, or a Razor
 * object of type T), add each to the canvas as a child, and return it. The HTML and Razor objects
 * both point at the same published overlay page.
 */
using System;
using LorraLia.Blazor.Constants;
using LorraLia.Shared.ScreenOverlay;
using TordaLor.Blazor;
using TordaLor.Blazor.Dialogs;
using TordaLor.Blazor.Rendering;
using TordaLor.Blazor.Services;

namespace LorraLia.Blazor.Controls.ScreenOverlay;

public static class OnScreenCanvasExtensions
{
    /// <summary>
    /// The builder may set up the new rectangle. Its return value is ignored, and the rectangle
    /// created here is always what comes back.
    /// </summary>
    public static IOnScreenRectangle AddRectangle(
        this IOnScreenCanvas canvas,
        Func<IOnScreenRectangle, IOnScreenRectangle> builder)
    {
        var rectangle = canvas.AddRectangle();
        builder(rectangle);

        return rectangle;
    }

    public static IOnScreenRectangle AddRectangle(this IOnScreenCanvas canvas)
    {
        // The rectangle is a child of the canvas before the caller gets it.
        var rectangle = new OnScreenRectangle();
        canvas.AddChild(rectangle);

        return rectangle;
    }

    public static IOnScreenHtml AddHtmlObject(this IOnScreenCanvas canvas)
    {
        var localHtmlFileUri = ComponentPathModifier.ModifyPathForPublish(BlazorPageConstants.Blazor_Overlay_OnScreenHtml);
        var htmlObject = new OnScreenHtml(localHtmlFileUri);
        canvas.AddChild(htmlObject);

        return htmlObject;
    }

    /// <summary>
    /// dataContext defaults to null and is passed unchanged to the OnScreenRazor&lt;T&gt;
    /// constructor.
    /// </summary>
    public static IOnScreenRazor AddRazor<T>(this IOnScreenCanvas canvas, object dataContext = null)
    {
        var localHtmlFileUri = ComponentPathModifier.ModifyPathForPublish(BlazorPageConstants.Blazor_Overlay_OnScreenHtml);
        var razorObject = new OnScreenRazor<T>(localHtmlFileUri, dataContext);
        canvas.AddChild(razorObject);

        return razorObject;
    }
}
