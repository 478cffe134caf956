using System.Text;

namespace LorraLia.Memory.Scaffolding;

public sealed partial class StringPattern
{
    /// <summary>
    /// Pattern of the ASCII bytes of text, every byte compared (no mask).
    /// </summary>
    public StringPattern(string text, string name = null)
    {
        Name = name;
        Bytes = Encoding.ASCII.GetBytes(text);
    }
}
