/*
 * Migration creating a table named SP_UpdateUsageRecord whose columns are all nullable: the GUIDs
 * Id and InstanceId, the integers ViewsCount and SessionsCount, and a Downloaded bit. Down drops
 * the table.
 */
using System;
using LorraLia.Web.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorraLia.Web.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20231221132643_spUpdateUsageRecord")]
    public class spUpdateUsageRecord : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // No constraints are declared, so rows need no key and any column may be NULL. The
            // names InstanceId, ViewsCount, SessionsCount and Downloaded match the counters in
            // UsageRecords, although Id here is a GUID rather than an int.
            migrationBuilder.CreateTable(
                name: "SP_UpdateUsageRecord",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    InstanceId = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    ViewsCount = table.Column<int>(type: "int", nullable: true),
                    SessionsCount = table.Column<int>(type: "int", nullable: true),
                    Downloaded = table.Column<bool>(type: "bit", nullable: true)
                },
                constraints: table =>
                {
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back drops the table together with any rows in it.
            migrationBuilder.DropTable(
                name: "SP_UpdateUsageRecord");
        }
    }
}
