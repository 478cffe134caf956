/*
 * Migration adding a nullable ShareId column to UserLicenseRecords, dropped again on rollback.
 */
using LorraLia.Shared.Sharing;
using LorraLia.Web.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorraLia.Web.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20240727180240_LicensesAddedShareId")]
    public class LicensesAddedShareId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // AuraShareId is stored as nvarchar(1000), the same type and length used for ShareId
            // in UsageRecords. The column is nullable, so existing licenses get NULL.
            migrationBuilder.AddColumn<AuraShareId>(
                name: "ShareId",
                table: "UserLicenseRecords",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "ShareId",
                table: "UserLicenseRecords");
        }
    }
}
