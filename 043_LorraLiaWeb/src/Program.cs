using System;
using System.IO;
using System.Threading.Tasks;
using LorraLia.FileNexus.Scaffolding;
using LorraLia.FileNexus.Services;
using LorraLia.Loader.Shared.Security;
using LorraLia.Web.Data;
using LorraLia.Web.Hosting;
using LorraLia.Web.Shared;
using LorraLia.Web.Shared.Authentication;
using LorraLia.Web.Shared.Markdown;
using LorraLia.Web.Shared.Markdown.Razor;
using LorraLia.Web.Shared.Scaffolding;
using LorraLia.Web.Shared.Seo;
using LorraLia.Web.Shared.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Modularity;
using Unity;
using Unity.Lifetime;

namespace LorraLia.Web;

/// <summary>
/// The web program: its settings come from appsettings.json beside it (then the environment and the
/// command line), its database is PostgreSQL (ConnectionStrings:LorraLia, tables of Schema.sql).
/// </summary>
public sealed class Program : ProgramBase
{
    private readonly string[] args;

    public Program(string[] args)
    {
        this.args = args;
    }

    public static Task Main(string[] args) => new Program(args).Run();

    protected override async Task RunInternal()
    {
        await using var host = CreateHost();
        await host.RunAsync();
    }

    /// <summary>
    /// The web host with the services of the web parts (030 identity, authentication, protected
    /// folder, markdown, SEO; 015 storages), not yet started.
    /// </summary>
    public WebApplication CreateHost()
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        var configuration = builder.Configuration;
        var services = builder.Services;

        services.AddSingleton(Container);
        Container.RegisterInstance<IConfiguration>(configuration);
        Container.RegisterType(typeof(IConfigProvider<>), typeof(SettingsConfigProvider<>), new ContainerControlledLifetimeManager());

        services.AddDbContext<ApplicationDbContext>(x => x.UseNpgsql(configuration.GetConnectionString("LorraLia")));
        services.AddIdentity<ApplicationUser, ApplicationRole>(null, ServiceLifetime.Scoped)
            .AddEntityFrameworkStores<ApplicationDbContext>(ServiceLifetime.Scoped);
        services.AddIdentityCore<ApplicationUser>();
        services.AddDataProtection();
        services.AddSingleton<ICryptoTransformProcessor, DataProtectionCryptoTransformProcessor>();

        services.AddAuthentication(LorraLiaAuthenticationDefaults.BrowserCookieScheme)
            .AddCookie(LorraLiaAuthenticationDefaults.BrowserCookieScheme)
            .AddLorraLiaJwtBearer(configuration.GetSection("JwtValidation").Get<LorraLiaJwtValidationConfiguration>() ?? new LorraLiaJwtValidationConfiguration());
        services.AddAuthorization(x =>
        {
            x.AddPolicy(LorraLiaAuthenticationDefaults.BrowserCookiePolicy,
                policy => policy.AddAuthenticationSchemes(LorraLiaAuthenticationDefaults.BrowserCookieScheme).RequireAuthenticatedUser());
            x.AddPolicy(LorraLiaAuthenticationDefaults.LegacyDesktopBearerPolicy,
                policy => policy.AddAuthenticationSchemes(LorraLiaAuthenticationDefaults.LegacyDesktopBearerScheme).RequireAuthenticatedUser());
        });

        services.AddSingleton<IAuraMarkdownService, AuraMarkdownService>();
        services.AddSingleton<IAuraMarkdownRazorAdapter, AuraMarkdownRazorAdapter>();
        services.AddSingleton<IShareDescriptionService, ShareDescriptionService>();

        services.AddSingleton(configuration.GetSection("SeoPublication").Get<SeoPublicationOptions>() ?? new SeoPublicationOptions());
        services.AddSingleton<IPageSeoPolicyCatalog>(new PageSeoPolicyCatalog([typeof(Program).Assembly, typeof(ProgramBase).Assembly, typeof(Marketplace.SharePreview).Assembly]));
        services.AddSingleton<ISeoSitemapSnapshotStore, SeoSitemapSnapshotStore>();
        services.AddSingleton<ISeoPublicationService, SeoPublicationService>();

        var localStorage = LocalFileStorage.ForDataFolder(new DirectoryInfo(Path.Combine(AppContext.BaseDirectory, configuration["DataDirectory"] ?? "data")));
        services.AddSingleton<ILocalResourceRefStorage>(localStorage);
        services.AddBinaryResourceContainer(_ => Container.Resolve<BinaryResourceMaterializationService>().RegisterStorage(localStorage));
        services.AddLorraLiaS3Storage(Container, requireCredentials: false);
        services.AddLorraLiaS3Vault(Container);

        services.AddHostedService<ServiceHosting<Program>>();

        var app = builder.Build();
        app.UseAuthentication();
        app.UseProtectFolder<ApplicationUser>(configuration.GetSection("ProtectFolder").Get<ProtectFolderOptions>() ?? new ProtectFolderOptions());
        app.UseAuthorization();
        app.MapGet("/robots.txt", (HttpContext context, ISeoPublicationService seo) => seo.BuildRobotsTxtAsync(context, context.RequestAborted));
        app.MapGet("/sitemap.xml", async (HttpContext context, ISeoPublicationService seo) =>
            Results.Content(await seo.BuildSitemapXmlAsync(context, context.RequestAborted), "application/xml"));
        return app;
    }
}
