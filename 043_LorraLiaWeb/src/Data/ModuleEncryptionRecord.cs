using System;
using System.ComponentModel.DataAnnotations;

namespace LorraLia.Web.Data;

/// <summary>
/// Key of one protected module for one client version; looked up by the version string.
/// </summary>
public record ModuleEncryptionRecord
{
    public Guid Id { get; set; }

    [Required, MaxLength(100)]
    public string Version { get; set; }

    [Required, MaxLength(1024)]
    public string AssemblyName { get; set; }

    [Required]
    public string Key { get; set; }
}
