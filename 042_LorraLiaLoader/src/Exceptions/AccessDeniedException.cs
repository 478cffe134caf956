using System;

namespace LorraLia.Loader.Exceptions
{
    /// <summary>
    /// The hub refused the request (wrong or expired credentials); the transport error is the inner exception.
    /// </summary>
    public sealed class AccessDeniedException : Exception
    {
        public AccessDeniedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
