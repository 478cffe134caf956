using System.IO.Pipes;
using System.Reflection;
using System.Text.Json;
using LorraLia.IPC.Services;

namespace LorraLia.IPC
{
    public static partial class Program
    {
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// With --pipe, the request goes over that pipe to the handler serving it (IpcServiceHandler.ListenAsync);
        /// without one, this process handles it, and knows only Version.
        /// </summary>
        public static int Main(string[] args)
        {
            return Parser.Default.ParseArguments<IpcArguments>(args).MapResult(
                arguments => Run(arguments with { CommandLineArgs = args }),
                _ => 1);
        }

        private static int Run(IpcArguments arguments)
        {
            if (arguments.PipeName != null)
            {
                using var pipe = new NamedPipeClientStream(".", arguments.PipeName, PipeDirection.Out);
                try
                {
                    pipe.Connect(ConnectTimeout);
                }
                catch (TimeoutException)
                {
                    Console.Error.WriteLine($"The pipe {arguments.PipeName} is unreachable");
                    return 1;
                }

                JsonSerializer.Serialize(pipe, arguments);
                return 0;
            }

            using var service = new IpcServiceHandler();
            service.AddHandler(nameof(IpcMethod.Version), _ => Console.WriteLine(Assembly.GetExecutingAssembly().GetName().Version));
            try
            {
                service.Handle(arguments);
                return 0;
            }
            catch (NotSupportedException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
