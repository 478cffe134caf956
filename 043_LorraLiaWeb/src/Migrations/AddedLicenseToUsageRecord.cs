/*
 * Migration linking usage records to licenses. Up adds a nullable LicenseId and LicenseOwner to
 * UsageRecords, indexes LicenseId, and makes it a foreign key to UserLicenseRecords.LicenseKey.
 * Down undoes these steps in reverse order.
 */
using System;
using LorraLia.Web.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorraLia.Web.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20240518200011_AddedLicenseToUsageRecord")]
    public class AddedLicenseToUsageRecord : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows need no license, and the foreign key added below accepts
            // their NULL values.
            migrationBuilder.AddColumn<Guid>(
                name: "LicenseId",
                table: "UsageRecords",
                type: "uniqueidentifier",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "LicenseOwner",
                table: "UsageRecords",
                type: "nvarchar(max)",
                nullable: true);

            // Index on the foreign-key column supports finding usage rows by license.
            migrationBuilder.CreateIndex(
                name: "IX_UsageRecords_LicenseId",
                table: "UsageRecords",
                column: "LicenseId");

            // SetNull means deleting a license keeps its usage rows and clears their LicenseId
            // instead of deleting them.
            migrationBuilder.AddForeignKey(
                name: "FK_UsageRecords_UserLicenseRecords_LicenseId",
                table: "UsageRecords",
                column: "LicenseId",
                principalTable: "UserLicenseRecords",
                principalColumn: "LicenseKey",
                onDelete: ReferentialAction.SetNull);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key and index are dropped before the column they depend on. SQL Server
            // refuses to drop a column that a constraint or index still references.
            migrationBuilder.DropForeignKey(
                name: "FK_UsageRecords_UserLicenseRecords_LicenseId",
                table: "UsageRecords");

            migrationBuilder.DropIndex(
                name: "IX_UsageRecords_LicenseId",
                table: "UsageRecords");

            migrationBuilder.DropColumn(
                name: "LicenseId",
                table: "UsageRecords");

            migrationBuilder.DropColumn(
                name: "LicenseOwner",
                table: "UsageRecords");
        }
    }
}
