/*
 * Migration adding a required GUID Revision column to ShareRecords, dropped again on rollback.
 */
using System;
using LorraLia.Web.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorraLia.Web.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20240724162546_SharesAddedRevision")]
    public class SharesAddedRevision : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is NOT NULL, every existing share receives this same default
            // value, so all of their revisions start out identical.
            migrationBuilder.AddColumn<Guid>(
                name: "Revision",
                table: "ShareRecords",
                type: "uniqueidentifier",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"));
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored revision.
            migrationBuilder.DropColumn(
                name: "Revision",
                table: "ShareRecords");
        }
    }
}
