/*
 * Abstract record holding settings shared by every action: ignored and minimized flags, name,
 * description, comment and last start time. These sit on top of the base properties, and the copy
 * constructor carries all of them over.
 */
using LorraLia.Shared.Model;

namespace LorraLia.Shared.Actions
{
    public abstract record AuraActionPropertiesBase : AuraPropertiesBase, IAuraActionProperties
    {
        public bool IsIgnored { get; set; }

        public bool IsMinimized { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Comment { get; set; }

        public DateTime LastStartedAt { get; set; }

        /// <summary>
        /// Record `with` expressions clone through this constructor, so any property added here
        /// must also be copied here or copies get its default.
        /// </summary>
        protected AuraActionPropertiesBase(AuraActionPropertiesBase original) : base(original)
        {
            IsIgnored = original.IsIgnored;
            IsMinimized = original.IsMinimized;
            Name = original.Name;
            Description = original.Description;
            Comment = original.Comment;
            LastStartedAt = original.LastStartedAt;
        }

        protected AuraActionPropertiesBase()
        {

        }
    }
}
