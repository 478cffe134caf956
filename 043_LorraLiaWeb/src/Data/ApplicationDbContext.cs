/*
 * Entity Framework Core context built on ASP.NET Core Identity with Guid keys, adding sets for
 * licences, usage, shares, tags, payments, broadcast messages and share packs. OnModelCreating
 * stores share ids as text and gives the usage and share usage tables the column names that the
 * two raw SQL methods write, so those methods depend on that mapping. Dispose logs its caller's
 * stack trace before disposing.
 */
using LorraLia.Shared.Sharing;
using LorraLia.Web.Data.Services;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace LorraLia.Web.Data;

public sealed class ApplicationDbContext : IdentityDbContext<ApplicationUser, ApplicationRole, Guid>
{
    public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options) : base(options)
    {
    }

    public DbSet<UserLicenseRecord> UserLicenses { get; set; }

    public DbSet<UsageRecord> Usages { get; set; }

    public DbSet<ModuleEncryptionRecord> ModuleEncryptionKeys { get; set; }
    
    public DbSet<ShareRecord> ShareRecord { get; set; }
    
    public DbSet<ShareUsageRecord> ShareUsageRecords { get; set; }
    
    public DbSet<ShareTagRecord> ShareTags { get; set; }
    
    public DbSet<ShareTagCategoryRecord> ShareTagCategories { get; set; }
    
    public DbSet<InvoiceRecord> Payments { get; set; }
    
    public DbSet<BroadcastMessageRecord> BroadcastMessages { get; set; }
    
    public DbSet<BroadcastMessageReceiptRecord> BroadcastMessageReceipts { get; set; }
    
    public DbSet<SharePackConfigRecord> SharePackConfigs { get; set; }

    /// <summary>
    /// The tables of Data/Schema.sql: the usage table in the snake_case columns and the share usage table in
    /// the unquoted (lower-case) names that the two SQL methods below write; share ids stored as their text.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);
        // AuraShareId is saved as its Value string and rebuilt through its constructor on read,
        // for both the share key and the licence's share reference.
        var shareIdConverter = new ValueConverter<AuraShareId, string>(x => x.Value, x => new AuraShareId(x));
        builder.Entity<ShareRecord>().Property(x => x.Id).HasConversion(shareIdConverter);
        builder.Entity<UserLicenseRecord>().Property(x => x.ShareId).HasConversion(shareIdConverter);
        // Routes the Roles and Users navigations through Identity's IdentityUserRole rows, joined
        // on UserId and RoleId.
        builder.Entity<ApplicationUser>().HasMany(x => x.Roles).WithMany(x => x.Users).UsingEntity<IdentityUserRole<Guid>>(
            x => x.HasOne<ApplicationRole>().WithMany().HasForeignKey(r => r.RoleId),
            x => x.HasOne<ApplicationUser>().WithMany().HasForeignKey(r => r.UserId));
        // The composite key allows one receipt per message and recipient, so a second read mark
        // for the same pair conflicts.
        builder.Entity<BroadcastMessageReceiptRecord>().HasKey(x => new { x.MessageId, x.RecipientId });

        var usage = builder.Entity<UsageRecord>();
        // DeviceId is mapped by name with a 100-character limit and, together with user_id, forms
        // the key that the upsert's ON CONFLICT target relies on.
        usage.Property<string>("DeviceId").HasColumnName("device_id").HasMaxLength(100);
        usage.HasKey(nameof(UsageRecord.UserId), "DeviceId");
        usage.Property(x => x.UserId).HasColumnName("user_id");
        usage.Property(x => x.UserIp).HasColumnName("ip_address");
        usage.Property(x => x.LastUpdateTimestamp).HasColumnName("last_update_timestamp").HasColumnType("timestamp with time zone");
        usage.Property(x => x.StartTimestamp).HasColumnName("start_timestamp").HasColumnType("timestamp with time zone");
        usage.Property(x => x.EnvironmentInfo).HasColumnName("environment_info");
        usage.Property(x => x.ClientVersion).HasColumnName("client_version");
        usage.Property(x => x.ClientInstanceId).HasColumnName("client_instance_id");
        usage.Property(x => x.MachineName).HasColumnName("machine_name");
        usage.Property(x => x.SessionDuration).HasColumnName("session_duration");
        usage.Property(x => x.License).HasColumnName("license");

        // The table and every column use lower-cased names, so ShareId becomes shareid, which is
        // what the unquoted identifiers in InsertShareUsageAsync fold to.
        var shareUsage = builder.Entity<ShareUsageRecord>().ToTable(nameof(ShareUsageRecord).ToLowerInvariant());
        foreach (var property in shareUsage.Metadata.GetProperties())
        {
            property.SetColumnName(property.Name.ToLowerInvariant());
        }
    }

    public override void Dispose()
    {
        // Prints the current stack trace on each dispose, then hands off to the base disposal.
        Console.WriteLine($"[DB DISPOSE ATTEMPT] >>> {Environment.StackTrace}");
        base.Dispose();
    }

    /// <summary>
    /// Upserts a usage row. A new user and device pair inserts only these four columns, while an
    /// existing pair keeps its other columns and updates just the timestamp and IP address.
    /// </summary>
    public async Task UpdateUsageRecordAsync(UpdateUsageRecordArgs args) =>
        await Database.ExecuteSqlRawAsync(
            @"INSERT INTO ""Usages"" (user_id, device_id, last_update_timestamp, ip_address) VALUES ({0}, {1}, {2}, {3}) ON CONFLICT (user_id, device_id) DO UPDATE SET last_update_timestamp = excluded.last_update_timestamp, ip_address = excluded.ip_address",
            args.UserId,
            args.DeviceId,
            args.LastUpdateTimestamp.AsUniversalTime(),
            args.IpAddress
        );

    public async Task InsertShareUsageAsync(ShareUsageRecord record, bool recordView, bool recordDownload)
    {
        // Doubled braces survive interpolation as the {0} to {3} parameter slots, while the view
        // and download flags are inlined as literals: recordView true with recordDownload false
        // gives Views 1 and Downloads 0.
        var sql = $@"
INSERT INTO {nameof(ShareUsageRecord)}
    ({nameof(ShareUsageRecord.Id)}, {nameof(ShareUsageRecord.ShareId)}, {nameof(ShareUsageRecord.DeviceId)}, {nameof(ShareUsageRecord.Views)}, {nameof(ShareUsageRecord.Downloads)}, {nameof(ShareUsageRecord.CreatedAt)})
VALUES ({{0}}, {{1}}, {{2}}, {(recordView ? 1 : 0)}, {(recordDownload ? 1 : 0)}, {{3}});
";
        await Database.ExecuteSqlRawAsync(sql, record.Id, record.ShareId, record.DeviceId, record.CreatedAt);
    }
}
