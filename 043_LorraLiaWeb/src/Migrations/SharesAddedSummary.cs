/*
 * Migration adding a nullable text Summary column to ShareRecords, dropped again on rollback.
 */
using LorraLia.Web.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorraLia.Web.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20240725084849_SharesAddedSummary")]
    public class SharesAddedSummary : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable nvarchar(max), so existing shares get NULL and the summary length is not
            // capped.
            migrationBuilder.AddColumn<string>(
                name: "Summary",
                table: "ShareRecords",
                type: "nvarchar(max)",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored summary.
            migrationBuilder.DropColumn(
                name: "Summary",
                table: "ShareRecords");
        }
    }
}
