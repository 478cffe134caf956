using System;
using NetworkCredential = System.Net.NetworkCredential;
using System.Threading.Tasks;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using LorraLia.Loader.Api;
using LorraLia.Loader.Exceptions;
using LorraLia.Loader.Prism;
using LorraLia.Loader.Shared.Api;
using LorraLia.Loader.Shared.Security;
using LorraLia.Loader.Shared.Services;
using Microsoft.Extensions.Logging;
using TordaLor.Modularity;

namespace LorraLia.Loader.Services
{
    /// <summary>
    /// The hub's clients on one channel: the authorization service (sign-in status) and the loader service.
    /// </summary>
    public sealed record LoaderClients(Authorization.AuthorizationClient Authorization, Api.Loader.LoaderClient Loader);

    /// <summary>
    /// The connection to the hub chosen in the loader settings (PlusLoaderConfig): signing in with the saved user
    /// name and password, then the loader service's notices, results and queries over the same channel.
    /// </summary>
    public sealed class LoaderService : GrpcClientServiceBase<LoaderClients>, ILoaderService, IBrowserAuthenticationService
    {
        private readonly IConfigProvider<PlusLoaderConfig> configProvider;
        private readonly ISecurityTokenProvider tokenProvider;
        private readonly IHashService hashService;
        private readonly ILoggerFactory loggerFactory;
        private BrowserAuthenticationState authenticationState = new();

        public LoaderService(
            IConfigProvider<PlusLoaderConfig> configProvider,
            ISecurityTokenProvider tokenProvider,
            IHashService hashService,
            ILoggerFactory loggerFactory)
        {
            this.configProvider = configProvider;
            this.tokenProvider = tokenProvider;
            this.hashService = hashService;
            this.loggerFactory = loggerFactory;
        }

        /// <summary>
        /// The sign-in state that the login view shows; Error tells why the hub refused.
        /// </summary>
        public BrowserAuthenticationState AuthenticationState
        {
            get => authenticationState;
            private set
            {
                RaiseAndSetIfChanged(ref authenticationState, value);
                RaisePropertyChanged(nameof(IBrowserAuthenticationService.State));
            }
        }

        BrowserAuthenticationState IBrowserAuthenticationService.State => AuthenticationState;

        /// <summary>
        /// Connects to the saved hub with the saved user name and password hash and asks the hub for the sign-in
        /// status; a refusal or an unreachable hub ends in the Failed state with its reason.
        /// </summary>
        public async Task StartBrowserLogin()
        {
            var config = configProvider.ActualConfig;
            var hub = config.DataSource ?? PlusLoaderConfig.LocalHub;
            AuthenticationState = new BrowserAuthenticationState { Status = BrowserAuthenticationStatus.Starting };
            tokenProvider.SetCredentials(new UserCredentials
            {
                Username = config.Username ?? string.Empty,
                PasswordHash = hashService.HashString(config.Password == null ? string.Empty : new NetworkCredential(string.Empty, config.Password).Password)
            });
            tokenProvider.SetRequestTimestamp();
            InitializeChannel(this, hub, tokenProvider, loggerFactory);

            State = ConnectionState.Connecting;
            try
            {
                State = await CheckConnectionAsync(hub.Uri);
                AuthenticationState = new BrowserAuthenticationState { Status = BrowserAuthenticationStatus.Authenticated };
            }
            catch (Exception e)
            {
                State = ConnectionState.Disconnected;
                Log.Warn($"Failed to sign in at {hub}", e);
                AuthenticationState = new BrowserAuthenticationState
                {
                    Status = BrowserAuthenticationStatus.Failed,
                    Error = e switch
                    {
                        AccessDeniedException => BrowserAuthenticationError.AccessDenied,
                        RpcException { StatusCode: StatusCode.Unavailable } => BrowserAuthenticationError.NetworkUnavailable,
                        _ => BrowserAuthenticationError.Unknown
                    }
                };
            }
        }

        /// <summary>
        /// Drops the sign-in: no credentials, token or licence are kept.
        /// </summary>
        public Task CancelBrowserLogin()
        {
            tokenProvider.SetCredentials(null);
            tokenProvider.SetToken(null);
            tokenProvider.SetLicense(null);
            State = ConnectionState.Disconnected;
            AuthenticationState = new BrowserAuthenticationState { Status = BrowserAuthenticationStatus.Idle };
            return Task.CompletedTask;
        }

        public IObservable<LoaderNotice> WatchNotices()
        {
            return StreamFromServer(nameof(WatchNotices), x => x.Loader.WatchNotices(new Empty()));
        }

        public IObservable<LicenseResult> WatchResults(ServiceRequest request)
        {
            return StreamFromServer(nameof(WatchResults), x => x.Loader.WatchResults(request));
        }

        public LicenseResult Request(ServiceQuery query)
        {
            return InvokeUnaryAsync(x => x.Loader.RequestAsync(query), CreateLog(nameof(Request))).GetAwaiter().GetResult();
        }

        protected override LoaderClients CreateClient(ChannelBase channel)
        {
            return new LoaderClients(new Authorization.AuthorizationClient(channel), new Api.Loader.LoaderClient(channel));
        }

        protected override async Task<ConnectionState> CheckConnectionAsync(string address)
        {
            await InvokeUnaryAsync(x => x.Authorization.StatusAsync(new AuthorizationStatusRequest()), CreateLog(nameof(CheckConnectionAsync)));
            return ConnectionState.Connected;
        }
    }
}
