using System.Text;

namespace LorraLia.Scripting.Projects
{
    public sealed partial record EyeProjectFile
    {
        public EyeProjectFile()
        {
        }

        /// <summary>
        /// A file named <paramref name="name"/> plus <paramref name="extension"/> (with its dot), at that path,
        /// holding the UTF-8 text of <paramref name="content"/>.
        /// </summary>
        public EyeProjectFile(string name, string extension, byte[] content)
        {
            Name = name + extension;
            Path = Name;
            Content = Encoding.UTF8.GetString(content);
        }
    }
}
