namespace LorraLia.Shared.Sharing;

/// <summary>
/// Translation keys that share validation reports instead of plain text.
/// </summary>
public static class ShareExceptionTranslateService
{
    public const string CollectionNameRequired = nameof(CollectionNameRequired);

    public const string CollectionVersionRequired = nameof(CollectionVersionRequired);
}
