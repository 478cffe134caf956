namespace LorraLia.UI.AI.Services;

/// <summary>
/// Local copy of the LorraLia docs repository that the AI doc pack is built from.
/// </summary>
public static class LocalLorraLiaAiDocsRepository
{
    private const int ShortCommitHandleLength = 7;

    /// <summary>
    /// Short form of a commit SHA as it is shown to the user, e.g. "1a2b3c4" for a full SHA.
    /// </summary>
    public static string DescribeCommitHandle(string commitSha)
    {
        var sha = commitSha?.Trim() ?? string.Empty;
        return sha.Length > ShortCommitHandleLength ? sha[..ShortCommitHandleLength] : sha;
    }
}
