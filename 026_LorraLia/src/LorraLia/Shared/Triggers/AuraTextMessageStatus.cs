/*
 * Processing states of a text message, with None as the first and default value.
 */
namespace LorraLia.Shared.Triggers
{
    public enum AuraTextMessageStatus
    {
        None,
        Error,
        Sent,
        Received,
        Processing,
        Processed,
        Active
    }
}
