/*
 * Migration adding a nullable ProcessedAt timestamp to ShareRecords, removed again on rollback.
 */
using System;
using LorraLia.Web.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorraLia.Web.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20240526091248_AddedProcessTimestampToShareRecord")]
    public class AddedProcessTimestampToShareRecord : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable datetime2, so existing shares keep NULL and stay distinguishable from rows
            // that have a time set.
            migrationBuilder.AddColumn<DateTime>(
                name: "ProcessedAt",
                table: "ShareRecords",
                type: "datetime2",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any recorded processing times.
            migrationBuilder.DropColumn(
                name: "ProcessedAt",
                table: "ShareRecords");
        }
    }
}
