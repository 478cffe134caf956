/*
 * Blazor component for one page section, configured only through parameters that the parent sets:
 * body content, ID, link, extra CSS classes, title, subtitle, timestamp, emphasis and box flags,
 * and image URIs.
 */
namespace LorraLia.Web.Shared.Controls
{
    public class PageSection : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Parameter]
        public Microsoft.AspNetCore.Components.RenderFragment ChildContent { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string Id { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string Link { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string AdditionalTitleClasses { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string AdditionalContentClasses { get; set; }
        /// <summary>
        /// The title can be given as a markup fragment, a plain string or a localized string, and
        /// the caller supplies exactly one of these.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public OneOf.OneOf<Microsoft.AspNetCore.Components.RenderFragment, string, Microsoft.Extensions.Localization.LocalizedString> Title { get; set; }
        /// <summary>
        /// This is nullable, so a section can carry no timestamp at all.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public System.Nullable<System.DateTimeOffset> CreatedAt { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string SubTitle { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public bool Important { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public bool ShowBox { get; set; }
        /// <summary>
        /// This has no default, so it stays null unless the parent passes an array.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public string[] ImageUris { get; set; }
    }
}
