/*
 * Migration that adds a nullable GUID column named ClientInstanceId to UsageRecords and removes it
 * again on rollback.
 */
using System;
using LorraLia.Web.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorraLia.Web.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20240520142153_AddedClientInstanceIdToUsageRecord")]
    public class AddedClientInstanceIdToUsageRecord : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing usage rows stay valid holding NULL and no default value is
            // needed.
            migrationBuilder.AddColumn<Guid>(
                name: "ClientInstanceId",
                table: "UsageRecords",
                type: "uniqueidentifier",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back drops the column together with any values already stored in it.
            migrationBuilder.DropColumn(
                name: "ClientInstanceId",
                table: "UsageRecords");
        }
    }
}
