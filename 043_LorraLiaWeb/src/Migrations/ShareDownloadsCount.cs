/*
 * Migration adding a required integer Downloaded column to ShareRecords, dropped again on
 * rollback.
 */
using LorraLia.Web.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorraLia.Web.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20240805230358_ShareDownloadsCount")]
    public class ShareDownloadsCount : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A NOT NULL column needs a value for existing rows, so every current share starts at
            // 0 regardless of any earlier downloads.
            migrationBuilder.AddColumn<int>(
                name: "Downloaded",
                table: "ShareRecords",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored download count.
            migrationBuilder.DropColumn(
                name: "Downloaded",
                table: "ShareRecords");
        }
    }
}
