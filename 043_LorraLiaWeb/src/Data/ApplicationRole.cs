/*
 * Identity role with a Guid key, listing its members as Users.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Identity;

namespace LorraLia.Web.Data;

public class ApplicationRole : IdentityRole<Guid>
{
    public virtual List<ApplicationUser> Users { get; set; }
}
