using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace LorraLia.Web.Data;

/// <summary>
/// Tag that users put on shares; tags that are not user-manageable are kept by the system.
/// </summary>
public record ShareTagRecord
{
    public Guid Id { get; set; }

    public string Title { get; set; }

    [ForeignKey(nameof(Category))]
    public Guid CategoryId { get; set; }

    public virtual ShareTagCategoryRecord Category { get; set; }

    public DateTime AddedOn { get; set; }

    public bool IsUserManageable { get; set; }

    [ForeignKey(nameof(Owner))]
    public Guid OwnerId { get; set; }

    public virtual ApplicationUser Owner { get; set; }
}
