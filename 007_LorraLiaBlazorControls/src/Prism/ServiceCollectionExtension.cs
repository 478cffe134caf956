/*
 * Registers this library's Blazor controls on a service collection. It adds two modules, then
 * binds each component to a view model, a published page path or a window factory. It ends with
 * one keyed side-panel dialog container. The chained calls return the same collection, so callers
 * can keep chaining.
 */
using LorraLia.Blazor.Controls.Dialogs.Views;
using LorraLia.Blazor.Controls.DragNDrop;
using LorraLia.Blazor.Controls.EventViewer;
using LorraLia.Blazor.Controls.KeyboardLayout;
using LorraLia.Blazor.Controls.Notifications.Views;
using LorraLia.Blazor.Constants;
using LorraLia.Blazor.Controls.AboutApp;
using LorraLia.Blazor.Controls.ScreenOverlay;
using LorraLia.Blazor.Controls.DependenciesViewer;
using LorraLia.Blazor.Controls.Osd;
using LorraLia.Blazor.Controls.Scaffolding;
using LorraLia.Shared.ScreenOverlay;
using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Dialogs;
using TordaLor.Blazor.Hosting;
using TordaLor.Blazor.Rendering;
using TordaLor.Blazor.Services;

namespace LorraLia.Blazor.Controls.Prism
{
    [UsedImplicitly]
    public static class ServiceCollectionExtension
    {
        /// <summary>
        /// Each page constant goes through ModifyPathForPublish, so bindings resolve the path used
        /// in the published layout.
        /// </summary>
        public static IServiceCollection AddLorraLiaBlazorControls(
            this IServiceCollection services)
        {
            return services
                .AddModule<BlazorControlsModule>()
                .AddModule<BlazorShellModule>()
                .AddComponentBinding<KeyboardLayoutViewerComponent, KeyboardLayoutViewer>(ComponentPathModifier.ModifyPathForPublish(BlazorPageConstants.Blazor_KeyboardLayoutViewer))
                .AddComponentBinding<OnScreenHtmlComponent, OnScreenHtml>(ComponentPathModifier.ModifyPathForPublish(BlazorPageConstants.Blazor_Overlay_OnScreenHtml))
                .AddComponentBinding<OnScreenRazorComponent, OnScreenRazor>(ComponentPathModifier.ModifyPathForPublish(BlazorPageConstants.Blazor_Overlay_OnScreenHtml))
                .AddComponentBinding<OnScreenRectangleComponent, OnScreenRectangle>()
                .AddComponentBinding<DependenciesViewerComponent, DependenciesViewerViewModel>(ComponentPathModifier.ModifyPathForPublish(BlazorPageConstants.Blazor_DependenciesViewer))
                .AddComponentBinding<BlazorMessageBoxWindowComponent>(() => BlazorWindow.CreateDialog<BlazorMessageBoxWindowComponent>(ComponentPathModifier.ModifyPathForPublish(BlazorPageConstants.Dialogs_AlertWindow)))
                .AddComponentBinding<BlazorNotificationContainer>()
                .AddComponentBinding<BlazorNotificationsOverlay>()
                .AddComponentBinding<OsdScreenOverlay>(() => BlazorWindow.CreateFrameless<OsdScreenOverlay>(ComponentPathModifier.ModifyPathForPublish(BlazorPageConstants.Blazor_Overlay_OsdOverlay)).WithDefaultWinformsConfiguration())
                .AddComponentBinding<OsdWindowSelectorPreview>()
                .AddComponentBinding<OsdRegionSelectorPreview>(() => BlazorWindow.CreateFrameless<OsdRegionSelectorPreview>(ComponentPathModifier.ModifyPathForPublish(BlazorPageConstants.Blazor_Overlay_OsdOverlay)).WithDefaultWinformsConfiguration())
                .AddComponentBinding<OsdColorSelectorPreview>(() => BlazorWindow.CreateFrameless<OsdColorSelectorPreview>(ComponentPathModifier.ModifyPathForPublish(BlazorPageConstants.Blazor_Overlay_OsdOverlay)).WithDefaultWinformsConfiguration())
                .AddComponentBinding<AuraEventList>()
                .AddComponentBinding<AuraEventRowContent>()
                .AddComponentBinding<TrackableRendererComponent, ITrackableRenderer>()
                .AddComponentBinding<BlazorChangelogViewer, BlazorChangelogViewerComponent>(ComponentPathModifier.ModifyPathForPublish(BlazorPageConstants.Blazor_ChangelogViewer))
                .AddComponentBinding<BlazorWhatsnewViewer, BlazorWhatsnewViewerComponent>(ComponentPathModifier.ModifyPathForPublish(BlazorPageConstants.Blazor_ChangelogViewer))
                .AddComponentBinding<BlazorReleaseNotesViewer, BlazorReleaseNotesViewerComponent>(ComponentPathModifier.ModifyPathForPublish(BlazorPageConstants.Blazor_ChangelogViewer))
                .AddKeyedSingleton(ShellDialogContainer.SidePanelContainerName, new ShellDialogContainer("DRAGNDROP TEST"));
        }
    }
}
