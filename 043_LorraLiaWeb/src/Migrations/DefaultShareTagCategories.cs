/*
 * Migration seeding four share tag categories with fixed GUIDs and titles. Each row is inserted
 * only if its Id is absent, so running the SQL again adds nothing twice. Down is empty, so rolling
 * back leaves the rows in place.
 */
using LorraLia.Web.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorraLia.Web.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20240804095004_DefaultShareTagCategories")]
    public class DefaultShareTagCategories : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // These GUIDs equal WellKnownShareTagCategories.User, System, Resolution and Game, so
            // the code constants and the database rows refer to the same categories. Each row gets
            // the server's current time and IsUserManageable '0', which SQL Server converts to bit
            // false.
            migrationBuilder.Sql(@"
IF NOT EXISTS (SELECT *
           FROM ShareTagCategories
          WHERE (Id = '4f642ac5-9440-413e-b43e-7c1ab97136a7'))
BEGIN

INSERT INTO ShareTagCategories (Id, Title, AddedOn, IsUserManageable)
  VALUES
        ('4f642ac5-9440-413e-b43e-7c1ab97136a7', 'User', getdate(), '0')
END

IF NOT EXISTS (SELECT *
           FROM ShareTagCategories
          WHERE (Id = '52c664c6-62b7-4e22-9037-f442e87992fd'))
BEGIN

          INSERT INTO ShareTagCategories (Id, Title, AddedOn, IsUserManageable)
  VALUES
        ('52c664c6-62b7-4e22-9037-f442e87992fd', 'System', getdate(), '0')
END

IF NOT EXISTS (SELECT *
           FROM ShareTagCategories
          WHERE (Id = '63abfb93-b31f-4caf-813f-b583d335a557'))
BEGIN

          INSERT INTO ShareTagCategories (Id, Title, AddedOn, IsUserManageable)
  VALUES
        ('63abfb93-b31f-4caf-813f-b583d335a557', 'Resolution', getdate(), '0')
END

IF NOT EXISTS (SELECT *
           FROM ShareTagCategories
          WHERE (Id = '8671a30d-f899-4ab1-b5e2-074b5ed89f20'))
BEGIN

INSERT INTO ShareTagCategories (Id, Title, AddedOn, IsUserManageable)
  VALUES
        ('8671a30d-f899-4ab1-b5e2-074b5ed89f20', 'Game', getdate(), '0')
END
      ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            
        }
    }
}
