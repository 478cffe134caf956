using System;
using System.ComponentModel.DataAnnotations;

namespace LorraLia.Web.Data;

/// <summary>
/// Pack config of a share, addressed by the share URI.
/// </summary>
public record SharePackConfigRecord
{
    public Guid Id { get; set; }

    [Required, MaxLength(1000)]
    public string Uri { get; set; }

    public string PackConfigJson { get; set; }

    public string Extension { get; set; }

    public DateTime? ProcessedAt { get; set; }
}
