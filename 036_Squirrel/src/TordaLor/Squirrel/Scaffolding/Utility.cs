using System;
using System.Threading;

namespace TordaLor.Squirrel.Scaffolding
{
    internal static class Utility
    {
        private static readonly TimeSpan RetryDelay = TimeSpan.FromMilliseconds(250);

        /// <summary>
        /// Runs block up to retries times, waiting RetryDelay after each failure; the last failure is
        /// thrown.
        /// </summary>
        public static T Retry<T>(Func<T> block, int retries)
        {
            while (true)
            {
                try
                {
                    return block();
                }
                catch (Exception) when (--retries > 0)
                {
                    Thread.Sleep(RetryDelay);
                }
            }
        }
    }
}
