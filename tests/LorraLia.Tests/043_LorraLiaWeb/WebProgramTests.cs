using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using LorraLia.Web;
using LorraLia.Web.Data;
using LorraLia.Web.Data.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace LorraLia.Tests.LorraLiaWeb;

public sealed class WebProgramTests : IClassFixture<PostgresCluster>
{
    private readonly PostgresCluster cluster;

    public WebProgramTests(PostgresCluster cluster)
    {
        this.cluster = cluster;
    }

    [Fact]
    public async Task UsageUpsertUpdatesTheDeviceRowAndShareUsageIsInserted()
    {
        await using var host = CreateHost();
        using var scope = host.Services.CreateScope();
        var userManager = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
        var user = new ApplicationUser { UserName = "user" };
        Assert.True((await userManager.CreateAsync(user)).Succeeded);
        var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
        var first = new DateTime(2026, 1, 1, 10, 0, 0, DateTimeKind.Utc);

        await context.UpdateUsageRecordAsync(new UpdateUsageRecordArgs { UserId = user.Id, DeviceId = "device", LastUpdateTimestamp = first, IpAddress = "10.0.0.1" });
        await context.UpdateUsageRecordAsync(new UpdateUsageRecordArgs { UserId = user.Id, DeviceId = "device", LastUpdateTimestamp = first.AddHours(1), IpAddress = "10.0.0.2" });
        await context.InsertShareUsageAsync(new ShareUsageRecord { Id = Guid.NewGuid(), ShareId = "share", DeviceId = "device", CreatedAt = first }, recordView: true, recordDownload: false);

        var usage = Assert.Single(await context.Usages.AsNoTracking().ToListAsync());
        Assert.Equal((user.Id, "10.0.0.2", first.AddHours(1)), (usage.UserId, usage.UserIp, usage.LastUpdateTimestamp));
        var shareUsage = Assert.Single(await context.ShareUsageRecords.AsNoTracking().ToListAsync());
        Assert.Equal(("share", 1, 0), (shareUsage.ShareId, shareUsage.Views, shareUsage.Downloads));
    }

    [Fact]
    public async Task ProgramAnswersRobotsTxtAndAsksForCredentialsOfTheProtectedFolder()
    {
        await using var host = CreateHost();
        await host.StartAsync();
        using var client = new HttpClient { BaseAddress = new Uri(host.Urls.Single()) };

        var robots = await client.GetStringAsync("/robots.txt");
        var protectedFolder = await client.GetAsync("/expert-strategies/index.html");

        Assert.Contains($"Sitemap: {client.BaseAddress}sitemap.xml", robots);
        Assert.Equal(HttpStatusCode.Unauthorized, protectedFolder.StatusCode);
        Assert.Equal("Basic", protectedFolder.Headers.WwwAuthenticate.Single().Scheme);
    }

    [Fact]
    public async Task ProtectedFolderLetsInAnAdminWithProtectedPasswordOnly()
    {
        await using var host = CreateHost();
        await host.StartAsync();
        using var client = new HttpClient { BaseAddress = new Uri(host.Urls.Single()) };
        using (var scope = host.Services.CreateScope())
        {
            var userManager = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
            await scope.ServiceProvider.GetRequiredService<RoleManager<ApplicationRole>>().CreateAsync(new ApplicationRole { Name = WellKnownRoles.Admin });
            var admin = new ApplicationUser { UserName = "admin" };
            await userManager.CreateAsync(admin, "Secret-123");
            await userManager.AddToRoleAsync(admin, WellKnownRoles.Admin);
            await userManager.CreateAsync(new ApplicationUser { UserName = "user" }, "Secret-123");
        }

        var protector = host.Services.GetRequiredService<IDataProtectionProvider>().CreateProtector("ProcessSignInRequest");
        async Task<HttpStatusCode> Get(string userName, string password)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, "/expert-strategies/index.html");
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{userName}:{password}")));
            return (await client.SendAsync(request)).StatusCode;
        }

        Assert.Equal(HttpStatusCode.NotFound, await Get("admin", protector.Protect("Secret-123")));
        Assert.Equal(HttpStatusCode.Unauthorized, await Get("admin", protector.Protect("wrong")));
        Assert.Equal(HttpStatusCode.Forbidden, await Get("user", protector.Protect("Secret-123")));
    }

    private WebApplication CreateHost()
    {
        return new Program([
            "--urls", "http://127.0.0.1:0",
            $"--ConnectionStrings:LorraLia={cluster.CreateDatabase()}",
            $"--DataDirectory={cluster.CreateFolder()}",
        ]).CreateHost();
    }
}
