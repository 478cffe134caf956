namespace LorraLia.Shared
{
    public abstract record AuraActionPropertiesBase : AuraPropertiesBase
    {
        /// <summary>
        /// Copy constructor used by record `with` expressions; passes the original on so base-class
        /// state is copied too.
        /// </summary>
        protected AuraActionPropertiesBase(AuraActionPropertiesBase original) : base(original)
        {
        }

        protected AuraActionPropertiesBase()
        {

        }
    }
}
