using System;

namespace LorraLia.Web.Data;

/// <summary>
/// Group of share tags; the fixed categories are listed in WellKnownShareTagCategories.
/// </summary>
public record ShareTagCategoryRecord
{
    public Guid Id { get; set; }

    public string Title { get; set; }

    public DateTime AddedOn { get; set; }

    public bool IsUserManageable { get; set; }
}
