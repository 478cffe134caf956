/*
 * Migration seeding a "License" share tag in the "System" category and registering it in
 * WellKnownShareTags. It is skipped when a well-known tag titled License already exists. Down is
 * empty.
 */
using LorraLia.Web.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorraLia.Web.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20240804095539_DefaultShareTags")]
    public class DefaultShareTags : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The tag is inserted by selecting from ShareTagCategories, so with no "System"
            // category no tag row is added. The link row takes both ShareTagId and WellKnownId
            // from the License tag's own id, and OwnerId is whichever row TOP 1 returns from
            // AspNetUsers.
            migrationBuilder.Sql(@"
IF NOT EXISTS (SELECT *
           FROM WellKnownShareTags WKST INNER JOIN ShareTags ST ON WKST.ShareTagId = ST.Id 
          WHERE (ST.Title = 'License'))
BEGIN
INSERT INTO ShareTags (Id, Title, CategoryId, AddedOn, IsUserManageable, OwnerId)
SELECT NEWID(), 'License', Id, getdate(), '0', (Select top 1 id from AspNetUsers)
FROM ShareTagCategories WHERE Title = 'System';
INSERT INTO WellKnownShareTags (ShareTagId, WellKnownId)
SELECT Id, (SELECT top 1 Id FROM ShareTags WHERE Title = 'License')
FROM ShareTags WHERE Title = 'License';	
END
      ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            
        }
    }
}
