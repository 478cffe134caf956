using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Wraps a single resource id string, compared by that id alone.
    /// </summary>
    public sealed class ResourceIdentifier : IEquatable<ResourceIdentifier>
    {
        public string Id { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public static bool operator !=(ResourceIdentifier left, ResourceIdentifier right)
        {
            return !(left == right);
        }

        public static bool operator ==(ResourceIdentifier left, ResourceIdentifier right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            // Interpolation turns a null Id into empty text, so a null id hashes like "".
            return $"{Id}".GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as ResourceIdentifier);
        }

        public bool Equals(ResourceIdentifier other)
        {
            // A null argument is treated as an id of null, so an instance with a null Id equals
            // null.
            return string.Equals(Id, other?.Id);
        }

        public ResourceIdentifier Clone()
        {
            // Shallow copy; since the only field is a string, the clone is independent in
            // practice.
            return (ResourceIdentifier)this.MemberwiseClone();
        }
    }
}
