/*
 * Holds the command-line options for one IPC call; CommandLineParser attributes map them to pipe,
 * method and a silent flag.
 */
namespace LorraLia.IPC
{
    public sealed record IpcArguments
    {
        [Option("pipe", HelpText = "Name of the pipe that will be used for communication")]
        public string PipeName { get; set; }

        /// <summary>
        /// Required, so parsing fails if it is missing.
        /// </summary>
        [Option("method", Required = true, HelpText = "Ipc Method name")]
        public string Method { get; set; }

        [Option("silent", HelpText = "If silent, no window will be shown")]
        public bool IsSilent { get; set; }
        
        public string[] CommandLineArgs { get; init; }
    }
}
