/*
 * Wraps a revision id string in a value type, with implicit conversions both ways so ids and
 * strings can be used interchangeably.
 */
namespace LorraLia.Shared.LocalHistory;

public readonly record struct AppLocalHistoryRevisionId
{
    private readonly string value;
    
    public AppLocalHistoryRevisionId(string value)
    {
        this.value = value;
    }

    public string Value => value;

    public static implicit operator string(AppLocalHistoryRevisionId value)
    {
        return value.value;
    }

    public static implicit operator AppLocalHistoryRevisionId(string value)
    {
        return new AppLocalHistoryRevisionId(value);
    }

    public override string ToString()
    {
        // A default instance holds null, so this returns null instead of throwing.
        return value?.ToString();
    }
}
