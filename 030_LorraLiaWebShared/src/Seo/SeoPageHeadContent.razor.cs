/*
 * Blazor component whose parameters describe a page's head metadata: title, description, robots
 * directive, canonical address, site name, Open Graph and Twitter card values, a social image with
 * alt text, and structured data as JSON. It also accepts child content for extra head markup. It
 * injects the navigation manager and the HTTP context accessor. It exposes its resolved canonical,
 * Open Graph and image values, plus a structured-data fragment, as protected get-only properties,
 * so the parent cannot set those.
 */
namespace LorraLia.Web.Shared.Seo
{
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Http;

    public class SeoPageHeadContent : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Inject]
        public Microsoft.AspNetCore.Components.NavigationManager NavigationManager { get; init; } = default!;
        [Microsoft.AspNetCore.Components.Inject]
        public Microsoft.AspNetCore.Http.IHttpContextAccessor HttpContextAccessor { get; init; } = default!;
        /// <summary>
        /// EditorRequired makes tooling warn when a parent omits the title, but nothing enforces it
        /// at runtime.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        [Microsoft.AspNetCore.Components.EditorRequired]
        public string Title { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string? Description { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string Robots { get; set; }
        /// <summary>
        /// The canonical address can be given either as a path or as a full URL, and both are
        /// optional.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public string? CanonicalPath { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string? CanonicalUrl { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string SiteName { get; set; }
        /// <summary>
        /// Social metadata is switched on by this flag, and the Open Graph and Twitter values below
        /// are its inputs.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public bool IncludeSocialMetadata { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string OpenGraphType { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string TwitterCard { get; set; }
        /// <summary>
        /// The optional Open Graph title, URL and image values are nullable and separate from the
        /// resolved properties below.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public string? OpenGraphTitle { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string? OpenGraphUrl { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string? SocialImageUrl { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string? SocialImageAlt { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public bool EmitRobotsHeader { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public string? StructuredDataJson { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public Microsoft.AspNetCore.Components.RenderFragment ChildContent { get; set; } = default!;
        /// <summary>
        /// These resolved values have no setter, so they are not parameters and must come from
        /// inside the component.
        /// </summary>
        protected string ResolvedCanonicalUrl { get; }
        protected string ResolvedOpenGraphTitle { get; }
        protected string ResolvedOpenGraphUrl { get; }
        protected string ResolvedSocialImageUrl { get; }
        protected string ResolvedSocialImageAlt { get; }
        /// <summary>
        /// The structured data is a RenderFragment, so the JSON string is turned into renderable
        /// content, not exposed as raw text.
        /// </summary>
        protected Microsoft.AspNetCore.Components.RenderFragment StructuredDataContent { get; }
    }
}
