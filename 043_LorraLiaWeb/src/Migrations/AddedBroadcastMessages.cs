/*
 * EF Core migration that creates the BroadcastMessages table on Up and drops it on Down. The
 * attributes bind it to ApplicationDbContext and give its id, whose timestamp prefix orders it
 * among the other migrations.
 */
using System;
using LorraLia.Web.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorraLia.Web.Migrations
{
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20240423214931_AddedBroadcastMessages")]
    public class AddedBroadcastMessages : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is an SQL Server identity column with seed 1 and step 1, so rows get ids 1, 2, 3
            // and so on without the app supplying them. LifespanMinutes, Enabled and AddedAt are
            // required, while Message and Link may be NULL.
            migrationBuilder.CreateTable(
                name: "BroadcastMessages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Message = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Link = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LifespanMinutes = table.Column<int>(type: "int", nullable: false),
                    Enabled = table.Column<bool>(type: "bit", nullable: false),
                    AddedAt = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_BroadcastMessages", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table discards every stored message along with its primary key.
            migrationBuilder.DropTable(
                name: "BroadcastMessages");
        }
    }
}
