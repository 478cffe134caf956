/*
 * Generic pair of metrics: one covering all time, one the latest version.
 */
namespace LorraLia.Shared.Sharing;

public class CollectionMetricsPayload<T>
{
    public T AllTimeMetrics { get; set; }
    public T LastVersionMetrics { get; set; }
}
