// Stand-in for the unserved 'shortid' package (generation options), written from its callers.
namespace shortid.Configuration;

/// <summary>
/// Options of ShortId.Generate: which extra characters may appear and how long the id is.
/// </summary>
public sealed class GenerationOptions
{
    public bool UseNumbers { get; set; } = true;

    public bool UseSpecialCharacters { get; set; } = true;

    public int Length { get; set; } = 8;
}
