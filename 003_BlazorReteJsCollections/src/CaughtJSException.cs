using System;
using System.Text.Json;

namespace BlazorReteJs.Collections
{
    /// <summary>
    /// An error caught on the script side, carried with the error object as the script gave it.
    /// </summary>
    public sealed class CaughtJSException : Exception
    {
        public CaughtJSException(JsonElement messageObject)
            : base(messageObject.ToString())
        {
            MessageObject = messageObject;
        }

        public JsonElement MessageObject { get; }
    }
}
