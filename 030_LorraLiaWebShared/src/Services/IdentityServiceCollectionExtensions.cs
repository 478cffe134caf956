/*
 * Registers ASP.NET Core Identity services, using a caller-chosen lifetime for the stores, the
 * claims factory and the options setup. AddIdentity registers the claims factory and options and
 * returns the builder. AddEntityFrameworkStores then reads the user and role types from that
 * builder to close the EF Core store types.
 */
using LorraLia.Web.Shared.Scaffolding;
using LorraLia.Web.Shared.Scaffolding.Identity;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace LorraLia.Web.Shared.Services;

public static class IdentityServiceCollectionExtensions
{
    public static IdentityBuilder AddIdentity<TUser, TRole>(this IServiceCollection services, Action<IdentityOptions> setupAction, ServiceLifetime lifetime)
        where TUser : class
        where TRole : class
    {
        services.Add(ServiceDescriptor.Describe(typeof(IUserClaimsPrincipalFactory<TUser>), typeof(UserClaimsPrincipalWithEmailFactory<,>).MakeGenericType(typeof(TUser), typeof(TRole)), lifetime));
        IdentityBuilder identityBuilder = new IdentityBuilder(typeof(TUser), typeof(TRole), services);
        // setupAction may be null; in that case only the claims factory is registered and
        // IdentityOptions keep their defaults.
        if (setupAction != null)
        {
            services.Add(ServiceDescriptor.Describe(typeof(IConfigureOptions<IdentityOptions>), _ => new ConfigureOptions<IdentityOptions>(setupAction), lifetime));
        }
        return identityBuilder;
    }

    public static IdentityBuilder AddEntityFrameworkStores<TContext>(this IdentityBuilder builder, ServiceLifetime lifetime) where TContext : DbContext
    {
        var userType = builder.UserType;
        var roleType = builder.RoleType;
        var keyType = FindKeyType(userType);
        // Closes UserStore over user, role, context and the user's key type (string unless the user
        // derives from IdentityUser<TKey>); the role type must therefore be non-null on the builder.
        builder.Services.Add(ServiceDescriptor.Describe(
            typeof(IUserStore<>).MakeGenericType(userType),
            typeof(UserStore<,,,>).MakeGenericType(userType, roleType, typeof(TContext), keyType),
            lifetime));
        // UserManager and SignInManager are always scoped and RoleManager is transient, whatever
        // lifetime is passed; only the two stores follow it.
        builder.Services.AddScoped(typeof(UserManager<>).MakeGenericType(userType));
        builder.Services.AddScoped(typeof(SignInManager<>).MakeGenericType(userType));
        builder.Services.Add(ServiceDescriptor.Describe(
            typeof(IRoleStore<>).MakeGenericType(roleType),
            typeof(RoleStore<,,>).MakeGenericType(roleType, typeof(TContext), keyType),
            lifetime));
        builder.Services.AddTransient(typeof(RoleManager<>).MakeGenericType(roleType));
        return builder;
    }

    /// <summary>
    /// Walks the base-type chain looking for the closed IdentityUser&lt;TKey&gt; and returns TKey.
    /// A user deriving from IdentityUser&lt;Guid&gt; gives Guid, and a plain IdentityUser gives
    /// string through its IdentityUser&lt;string&gt; base. A type with neither in its chain falls
    /// back to string.
    /// </summary>
    private static Type FindKeyType(Type userType)
    {
        for (var type = userType; type != null; type = type.BaseType)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IdentityUser<>))
            {
                return type.GetGenericArguments()[0];
            }
        }

        return typeof(string);
    }
}
