/*
 * Generic base for gRPC client services. InitializeChannel builds a GrpcChannel for a hub, asks
 * the derived class for a TClient through CreateClient and stores both; InvokeUnaryAsync and
 * StreamFromServer then run calls against ActiveClient. Unary calls are logged, and an
 * Unauthenticated RpcException is turned into AccessDeniedException. Server streams become
 * observables that read on a background task and deliver on a scheduler. When a token provider is
 * given, the channel attaches an Authorization header to calls.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Loader.Prism;
using LorraLia.Loader.Shared.Api;
using Grpc.Core;
using Grpc.Net.Client;
using Grpc.Net.Client.Configuration;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Services
{
    public abstract partial class GrpcClientServiceBase<TClient> : DisposableReactiveObjectWithLogger
    {
        /// <summary>
        /// Replaced by InitializeChannel; the previous channel is disposed only after the new
        /// channel and client are stored.
        /// </summary>
        public GrpcChannel ActiveChannel { get; private set; }
        /// <summary>
        /// Null until InitializeChannel has run, so both call helpers need that first.
        /// </summary>
        public TClient ActiveClient { get; private set; }
        private ConnectionState state;

        public ConnectionState State
        {
            get => state;
            // RaiseAndSetIfChanged stores the value and notifies subscribers only when it differs
            // from the current one.
            protected set => RaiseAndSetIfChanged(ref state, value);
        }
        public string Address { get; }
        public System.Globalization.CultureInfo Locale { get; }

        protected IFluentLog CreateLog(string methodName)
        {
            return Log.WithSuffix(methodName);
        }

        /// <summary>
        /// Reads ActiveClient at call time, so calls made after a later InitializeChannel use the
        /// new client.
        /// </summary>
        protected Task<TResponse> InvokeUnaryAsync<TResponse>(Func<TClient, AsyncUnaryCall<TResponse>> call,
            IFluentLog logMethod)
        {
            return ExecuteRequestWithLogging(ActiveClient, call, logMethod);
        }
        
        protected abstract TClient CreateClient(ChannelBase channel);

        /// <summary>
        /// The call starts when this method runs, not on subscription; each subscriber reads the
        /// ResponseStream of that single call, with items delivered on Scheduler.Default.
        /// </summary>
        protected IObservable<TResponse> StreamFromServer<TResponse>([NotNull] string methodName,
            Func<TClient, AsyncServerStreamingCall<TResponse>> call)
        {
            var logMethod = CreateLog(methodName);
            logMethod.Info(() => $"Executing method {methodName}");
            var callInstance = call(ActiveClient);

            return StreamFromServer(logMethod, methodName, () => callInstance.ResponseStream, Scheduler.Default);
        }
        
        private static async Task<TResponse> ExecuteRequestWithLogging<TClient, TResponse>(TClient client, Func<TClient, AsyncUnaryCall<TResponse>> call, IFluentLog log)
        {
            try
            {
                log.Info(() => $"Executing GRPC method");
                // using disposes the call once the response arrives or the await throws.
                using var result = call(client);
                var response = await result.ResponseAsync.ConfigureAwait(false);
                log.Info(() => $"Received response of type {typeof(TResponse).Name}");

                return response;
            }
            catch (RpcException rex)
            {
                // Unauthenticated becomes AccessDeniedException wrapping the RpcException; other
                // codes are logged and rethrown unchanged. An exception thrown inside this catch
                // is not caught by the catch (Exception) below, so it is logged once.
                switch (rex.StatusCode)
                {
                    case StatusCode.Unauthenticated:
                        log.Error($"Access denied (wrong credentials?): {rex.Status.Detail} {rex.DumpToTextRaw()}");
                        throw new Exceptions.AccessDeniedException("Access denied", rex);
                    default:
                        log.Error($"Unexpected grpc exception {rex}", rex);
                        throw;
                }
            }
            catch (Exception ex)
            {
                // Non-gRPC failures, such as OperationCanceledException from cancellation, are
                // logged and rethrown as they are.
                log.Error("Failed to execute remote call", ex);
                throw;
            }
        }
        
        protected abstract Task<ConnectionState> CheckConnectionAsync(string address);

        /// <summary>
        /// Each subscription opens its own read loop: call supplies the reader, and the returned
        /// CompositeDisposable cancels that loop's token on dispose.
        /// </summary>
        protected static IObservable<TResponse> StreamFromServer<TResponse>(IFluentLog log, string methodName, Func<IAsyncStreamReader<TResponse>> call, IScheduler scheduler)
        {
            return Observable.Create<TResponse>(observer =>
                {
                    log.Info(() => $"Starting to execute GRPC method {methodName}");
                    var cts = new CancellationTokenSource();
                    var disposable = new CompositeDisposable();
                    // LongRunning asks for a dedicated thread; the task is not awaited, so every
                    // failure must go through the catch below to reach the observer.
                    Task.Factory.StartNew(async () =>
                    {
                        try
                        {
                            var result = call();
                            // A null reader completes the sequence with no items instead of
                            // failing.
                            if (result == null)
                            {
                                log.Info(() => $"Grpc method {methodName} returned NULL");
                                observer.OnCompleted();
                                return;
                            }

                            // MoveNext takes the subscription's token, so disposing stops the loop
                            // at its next read.
                            while (await result.MoveNext(cts.Token).ConfigureAwait(false))
                            {
                                var response = result.Current;

                                // Null messages are skipped, so observers never receive null.
                                if (response == null)
                                {
                                    continue;
                                }

                                log.Info(() => $"Received {methodName} response: {response.DumpToTextRaw()}");
                                observer.OnNext(response);
                            }

                            observer.OnCompleted();
                        }
                        catch (Exception ex)
                        {
                            // Any read or transport error, cancellation included, is logged as a
                            // warning and passed to OnError.
                            log.Warn($"Grpc method {methodName} has terminated with error", ex);
                            observer.OnError(ex);
                        }
                    }, TaskCreationOptions.LongRunning);

                    disposable.Add(Disposable.Create(cts.Cancel));
                    
                    log.Error($"Returning subscription instance");
                    return disposable;
                })
                .ObserveOn(scheduler);
        }

        protected static void InitializeChannel(GrpcClientServiceBase<TClient> instance, HubConnectionInfo connectionInfo, ISecurityTokenProvider tokenProvider, ILoggerFactory loggerFactory)
        {
            var serverAddress = FormatAddress(connectionInfo.Uri);
            var oldChannel = instance.ActiveChannel;

            // Applies to every method (MethodName.Default): a call failing with Unavailable is
            // tried at most 5 times in all; under gRPC retry rules the n-th retry waits a random
            // time up to min(1 s × 1.5^(n-1), 5 s), giving ceilings of 1, 1.5, 2.25 and 3.375 s.
            // Other status codes fail at once.
            var methodConfig = new MethodConfig
            {
                Names = { MethodName.Default },
                RetryPolicy = new RetryPolicy
                {
                    MaxAttempts = 5,
                    InitialBackoff = TimeSpan.FromSeconds(1),
                    MaxBackoff = TimeSpan.FromSeconds(5),
                    BackoffMultiplier = 1.5,
                    RetryableStatusCodes = { StatusCode.Unavailable }
                }
            };

            // An https hub is reached over TLS, an http one (the local hub) in plain text; each call carries the
            // token provider's token, or before there is one its credentials. Cancellation surfaces as
            // OperationCanceledException.
            var channelCredentials = serverAddress.Scheme == Uri.UriSchemeHttp ? ChannelCredentials.Insecure : ChannelCredentials.SecureSsl;
            // Without a provider the channel has no call credentials, and calls carry no
            // Authorization header.
            if (tokenProvider != null)
            {
                // The interceptor runs per call, so each request reads the provider's current
                // token or credentials without the channel being rebuilt.
                channelCredentials = ChannelCredentials.Create(channelCredentials, CallCredentials.FromInterceptor((context, metadata) =>
                {
                    AddAuthorization(metadata, tokenProvider);
                    return Task.CompletedTask;
                }));
            }

            // UnsafeUseInsecureChannelCallCredentials is set for http addresses because the client
            // otherwise does not apply call credentials on a plain-text channel, which would drop
            // the Authorization header.
            instance.ActiveChannel = GrpcChannel.ForAddress(serverAddress, new GrpcChannelOptions()
            {
                Credentials = channelCredentials,
                UnsafeUseInsecureChannelCallCredentials = serverAddress.Scheme == Uri.UriSchemeHttp,
                ThrowOperationCanceledOnCancellation = true,
                LoggerFactory = loggerFactory,                
                ServiceConfig = new ServiceConfig { MethodConfigs = { methodConfig } },
            });
            
            // CreateClient receives the new channel, so the stored client and channel belong
            // together.
            instance.ActiveClient = instance.CreateClient(instance.ActiveChannel);
            // Null on the first initialization, hence the null-conditional call.
            oldChannel?.Dispose();
        }

        /// <summary>
        /// Bearer token once the hub issued one, else the user name and password hash (Basic).
        /// </summary>
        private static void AddAuthorization(Metadata metadata, ISecurityTokenProvider tokenProvider)
        {
            // Token takes precedence over credentials; with neither set, no header is added. For
            // user name u1 and hash h1 the header is "Basic dTE6aDE=", the Base64 of the UTF-8
            // bytes of "u1:h1".
            if (tokenProvider.Token != null)
            {
                metadata.Add("Authorization", $"Bearer {tokenProvider.Token.RawData}");
            }
            else if (tokenProvider.Credentials is { } credentials)
            {
                var basic = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes($"{credentials.Username}:{credentials.PasswordHash}"));
                metadata.Add("Authorization", $"Basic {basic}");
            }
        }
    }
}
