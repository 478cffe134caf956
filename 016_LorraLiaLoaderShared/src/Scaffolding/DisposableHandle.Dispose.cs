using System;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public partial class DisposableHandle<T>
    {
        /// <summary>
        /// The handle holds nothing, so disposing it has nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
