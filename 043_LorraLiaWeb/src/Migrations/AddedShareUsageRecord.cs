/*
 * Migration creating UsageRecords, which holds visit, view, session and download counters plus
 * client network details. Each row is keyed to one share and one instance. A cascading foreign key
 * ties it to ShareRecords. Down drops the table with its indexes and key.
 */
using System;
using LorraLia.Shared.Sharing;
using LorraLia.Web.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorraLia.Web.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20231221174155_AddedShareUsageRecord")]
    public class AddedShareUsageRecord : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is an identity column with seed 1 and step 1. ShareId maps the AuraShareId type
            // to an nvarchar(1000) column; SQL Server requires that to match the type of
            // ShareRecords.Id for the foreign key. The timestamps and counters are NOT NULL, while
            // the address, host and country text may be NULL.
            migrationBuilder.CreateTable(
                name: "UsageRecords",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    LastVisitedOn = table.Column<DateTime>(type: "datetime2", nullable: false),
                    AddedOn = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Downloaded = table.Column<bool>(type: "bit", nullable: false),
                    IpAddress = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    HostName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CountryCode = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ViewsCount = table.Column<int>(type: "int", nullable: false),
                    SessionsCount = table.Column<int>(type: "int", nullable: false),
                    ShareId = table.Column<AuraShareId>(type: "nvarchar(1000)", maxLength: 1000, nullable: false),
                    InstanceId = table.Column<Guid>(type: "uniqueidentifier", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UsageRecords", x => x.Id);
                    // Cascade means deleting a share also deletes all of its usage rows.
                    table.ForeignKey(
                        name: "FK_UsageRecords_ShareRecords_ShareId",
                        column: x => x.ShareId,
                        principalTable: "ShareRecords",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Index on ShareId for per-share lookups of usage.
            migrationBuilder.CreateIndex(
                name: "IX_UsageRecords_ShareId",
                table: "UsageRecords",
                column: "ShareId");

            // Unique on the pair (ShareId, InstanceId), so an instance has at most one row per
            // share. For example, a second insert for share A with instance X fails, and later
            // counts must update the existing row instead.
            migrationBuilder.CreateIndex(
                name: "IX_UsageRecords_ShareId_InstanceId",
                table: "UsageRecords",
                columns: new[] { "ShareId", "InstanceId" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its indexes and its foreign key to ShareRecords.
            migrationBuilder.DropTable(
                name: "UsageRecords");
        }
    }
}
