/*
 * Collection name, optional description and version string, checked by data-annotation validation;
 * a missing or empty name or version fails with a ShareExceptionTranslateService message.
 */
using System.ComponentModel.DataAnnotations;

namespace LorraLia.Shared.Sharing;

public record CollectionPayload
{
    [Required(ErrorMessage = ShareExceptionTranslateService.CollectionNameRequired)]
    public string Name { get; set; }
    
    public string Description { get; set; }
    
    [Required(ErrorMessage = ShareExceptionTranslateService.CollectionVersionRequired)]
    public string Version { get; set; }
}
