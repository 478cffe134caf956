/*
 * Migration that adds nullable Extension and PackConfigJson text columns to ShareRecords. It also
 * creates a SharePackConfigRecord table holding the same two fields plus Id, Uri and ProcessedAt.
 * Down drops both columns and the table.
 */
using System;
using LorraLia.Web.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorraLia.Web.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20240715175313_AddedSharePackConfig")]
    public class AddedSharePackConfig : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both new ShareRecords columns are nullable, so existing share rows get NULL and need
            // no default value.
            migrationBuilder.AddColumn<string>(
                name: "Extension",
                table: "ShareRecords",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "PackConfigJson",
                table: "ShareRecords",
                type: "nvarchar(max)",
                nullable: true);

            // Uri is required and capped at 1000 characters. The JSON and extension text are
            // unbounded and nullable, and ProcessedAt stays NULL until it is set.
            migrationBuilder.CreateTable(
                name: "SharePackConfigRecord",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Uri = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: false),
                    PackConfigJson = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Extension = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProcessedAt = table.Column<DateTime>(type: "datetime2", nullable: true)
                },
                constraints: table =>
                {
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The two columns and the table do not depend on one another, so the order of these
            // drop steps does not matter.
            migrationBuilder.DropColumn(
                name: "Extension",
                table: "ShareRecords");

            migrationBuilder.DropColumn(
                name: "PackConfigJson",
                table: "ShareRecords");

            migrationBuilder.DropTable(
                name: "SharePackConfigRecord");
        }
    }
}
