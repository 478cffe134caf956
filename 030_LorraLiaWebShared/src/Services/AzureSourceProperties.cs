/*
 * Azure source settings. IsValid requires a non-blank container name and connection string;
 * UpdatePeriod is not checked.
 */
namespace LorraLia.Web.Shared.Services;

public sealed record AzureSourceProperties
{
    public string ContainerName { get; init; }
    
    public string ConnectionString { get; init; }
    
    public TimeSpan UpdatePeriod { get; init; }
    
    public bool IsValid => !string.IsNullOrWhiteSpace(ContainerName) && !string.IsNullOrWhiteSpace(ConnectionString);
}
