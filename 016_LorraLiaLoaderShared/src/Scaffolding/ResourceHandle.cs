using System;

namespace LorraLia.Loader.Shared.Scaffolding;

public partial class ResourceHandle<T> : IDisposable
{
}
