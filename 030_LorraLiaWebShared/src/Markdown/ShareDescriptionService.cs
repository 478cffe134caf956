namespace LorraLia.Web.Shared.Markdown;

/// <summary>
/// Sealed, so behaviour changes go through IShareDescriptionService, not subclassing.
/// </summary>
public sealed partial class ShareDescriptionService : IShareDescriptionService;
