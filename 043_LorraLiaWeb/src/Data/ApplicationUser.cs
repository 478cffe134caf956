/*
 * Identity user with a Guid key, adding an optional creation time and lists of its roles, usage
 * rows, licences, payments and tags.
 */
using Microsoft.AspNetCore.Identity;

namespace LorraLia.Web.Data;

public class ApplicationUser : IdentityUser<Guid>
{
    public DateTimeOffset? CreatedOn { get; set; }
    
    //
    // Summary:
    //     Navigation property for the roles this user belongs to.
    public List<ApplicationRole> Roles { get; set; }

    public virtual List<UsageRecord> Usages { get; set; }

    public virtual List<UserLicenseRecord> Licenses { get; set; }
    
    public virtual List<InvoiceRecord> Payments { get; set; }
    
    public virtual List<ShareTagRecord> Tags { get; set; }
}
