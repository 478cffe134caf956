/*
 * Whether a keybind fires on key press or on release; KeyDown is the KeybindAttribute default.
 */
namespace LorraLia.Scripting.Api
{
    public enum KeybindActivationType
    {
        KeyDown,
        KeyUp
    }
}
