/*
 * Implements IDisposable with an empty Dispose, so disposing an instance has no effect.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Security;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public class StreamDisposable<T> : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
