/*
 * Migration adding a required integer CurrentViewsCount column to ShareRecords, dropped again on
 * rollback.
 */
using LorraLia.Web.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorraLia.Web.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20240805221909_ShareUsagesCurrentViewsCount")]
    public class ShareUsagesCurrentViewsCount : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A NOT NULL column needs a value for existing rows, so every current share starts at
            // 0 whatever views it had before.
            migrationBuilder.AddColumn<int>(
                name: "CurrentViewsCount",
                table: "ShareRecords",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored view count.
            migrationBuilder.DropColumn(
                name: "CurrentViewsCount",
                table: "ShareRecords");
        }
    }
}
