/*
 * Converts hotkey gestures to and from text such as CTRL+SHIFT+A, both as a TypeConverter and
 * through the IHotkeyConverter overloads. The constructor builds paired lookup tables for keys,
 * mouse buttons, mouse wheel actions and modifier combinations from enum names plus a few aliases
 * and symbols; the parse-side tables ignore case. ConvertFrom splits the input at its last usable
 * plus sign. It reads the left side as a modifier combination and tries the right side against
 * mouse buttons, then wheel actions, then keys. ConvertToString uses the reverse tables to rebuild
 * the text, joining the parts with plus signs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.UI;

internal sealed class HotkeyGestureConverter : TypeConverter, IHotkeyConverter
{
    /// <summary>
    /// Shared ready-built instance; the lookup tables are built per instance in the constructor, so
    /// reusing this one avoids building them again.
    /// </summary>
    public static readonly HotkeyGestureConverter Instance = new HotkeyGestureConverter();
    
    /// <summary>
    /// Returned for blank input and for a null gesture; being static, every such caller gets this
    /// same object.
    /// </summary>
    private static readonly HotkeyGesture EmptyHotkey = new HotkeyGesture();
    /// <summary>
    /// Text produced when a gesture has no modifier, key, mouse button or wheel part to write.
    /// </summary>
    private static readonly string NoneConvertableValue = "None";

    private readonly IDictionary<Key, string> keysToSerializedStrings = new Dictionary<Key, string>();
    private readonly IDictionary<string, Key> serializedStringsToKeys = new Dictionary<string, Key>(StringComparer.InvariantCultureIgnoreCase);

    private readonly IDictionary<MouseButton, string> mouseButtonsToSerializedStrings = new Dictionary<MouseButton, string>();
    private readonly IDictionary<string, MouseButton> serializedStringsToMouseButtons = new Dictionary<string, MouseButton>(StringComparer.InvariantCultureIgnoreCase);

    private readonly IDictionary<MouseWheelAction, string> mouseWheelsToSerializedStrings = new Dictionary<MouseWheelAction, string>();
    private readonly IDictionary<string, MouseWheelAction> serializedStringsToMouseWheels = new Dictionary<string, MouseWheelAction>(StringComparer.InvariantCultureIgnoreCase);
        
    private readonly IDictionary<Key, string> modifierKeysToSerializedStrings = new Dictionary<Key, string>();
    private readonly IDictionary<string, Key> serializedStringsToModifierKeys = new Dictionary<string, Key>(StringComparer.InvariantCultureIgnoreCase);
        
    /// <summary>
    /// The output map keeps one spelling per flag set, while the parse map below holds every
    /// spelling that was generated.
    /// </summary>
    private readonly IDictionary<ModifierKeys, string> modifierKeyCombationsToSerializedStrings = new Dictionary<ModifierKeys, string>();
    private readonly IDictionary<string, ModifierKeys> serializedStringsToModifierKeyCombinations = new Dictionary<string, ModifierKeys>(StringComparer.InvariantCultureIgnoreCase);

    public HotkeyGestureConverter()
    {
        Enum.GetValues(typeof(Key))
            .OfType<Key>()
            .ForEach(
                x =>
                {
                    serializedStringsToKeys[x.ToString()] = x;
                });

        // Each variation from ToVariations over the modifier values, including the Ctrl and Win
        // aliases, becomes a plus-joined upper-case spelling for its ORed flags.
        Enum.GetValues(typeof(ModifierKeys))
            .OfType<ModifierKeys>()
            .Select(x => new {ModifierKey = x, Name = x.ToString()})
            .Concat(new[] { new { ModifierKey = ModifierKeys.Control, Name = "Ctrl" } })
            .Concat(new[] { new { ModifierKey = ModifierKeys.Windows, Name = "Win" } })
            .ToArray()
            .ToVariations()
            .ForEach(
                x =>
                {
                    // Control and Ctrl carry the same flag, as do Windows and Win, so a variation
                    // holding both would name one flag twice; such variations are dropped.
                    if (!x.Select(y => y.ModifierKey).IsUnique())
                    {
                        return;
                    }
                    var combinedModifierKey = x.Aggregate(ModifierKeys.None, (s, z) => s | z.ModifierKey);
                    // None adds no flag and is left out of the text, so a variation of None with
                    // Alt still gives ALT mapped to Alt.
                    var keys = x.Where(y => y.ModifierKey != ModifierKeys.None).Select(y => y.Name.ToUpper()).JoinStrings('+');
                    // Only the first spelling met for a flag set is kept for output; later
                    // spellings are still accepted on input.
                    if (!modifierKeyCombationsToSerializedStrings.ContainsKey(combinedModifierKey))
                    {
                        modifierKeyCombationsToSerializedStrings[combinedModifierKey] = keys;
                    }
                    serializedStringsToModifierKeyCombinations[keys] = combinedModifierKey;
                    // Text is upper-cased invariantly when read, so the invariant spelling is read
                    // as well (SHIFT, where a Turkish culture gives a dotted capital I).
                    serializedStringsToModifierKeyCombinations[x.Where(y => y.ModifierKey != ModifierKeys.None).Select(y => y.Name.ToUpperInvariant()).JoinStrings('+')] = combinedModifierKey;
                });
        
        Enum.GetValues(typeof(MouseButton))
            .OfType<MouseButton>()
            .ForEach(x =>
            {
                serializedStringsToMouseButtons[x.ToString()] = x;
                mouseButtonsToSerializedStrings[x] = x.ToString();
            });
        
        Enum.GetValues(typeof(MouseWheelAction))
            .OfType<MouseWheelAction>()
            .ForEach(x =>
            {
                serializedStringsToMouseWheels[x.ToString()] = x;
                mouseWheelsToSerializedStrings[x] = x.ToString();
            });
        
        // special alternative keys
        serializedStringsToKeys["*"] = Key.Multiply;
        // Here + means OemPlus, while NUMPAD+ is the keypad Add key.
        serializedStringsToKeys["+"] = Key.OemPlus;
        serializedStringsToKeys["PLUS"] = Key.OemPlus;
        serializedStringsToKeys["-"] = Key.OemMinus;
        serializedStringsToKeys["~"] = Key.OemTilde;
        serializedStringsToKeys["ASTERISK"] = Key.Multiply;
        serializedStringsToKeys["NUMPAD+"] = Key.Add;
        serializedStringsToKeys["NUMPAD-"] = Key.Subtract;
        serializedStringsToKeys["ENTER"] = Key.Enter;
        serializedStringsToKeys["/"] = Key.Divide;
        serializedStringsToKeys["NUMPAD/"] = Key.Divide;
        
        // Bare digits map to the top-row keys; for example 5 gives Key.D0 + 5, which is D5.
        Enumerable
            .Range(0, 10)
            .ForEach(i => serializedStringsToKeys[i.ToString()] = Key.D0 + i);

        // The reverse map is built from the finished parse map, so aliases compete with enum
        // names: a key with several spellings, such as Divide and /, is written with whichever
        // entry is enumerated last.
        serializedStringsToKeys
            .ForEach(x =>
            {
                keysToSerializedStrings[x.Value] = x.Key;
            });
    }
        
    /// <summary>
    /// Parts are added in a fixed order (modifiers, key, then at most one mouse part) and joined by
    /// plus; for Control with key A and CTRL as the stored spelling, the result is CTRL+A.
    /// </summary>
    public string ConvertToString(HotkeyGesture hotkeyGesture)
    {
        if (hotkeyGesture == null)
        {
            return EmptyHotkey.ToString();
        }

        var result = new List<string>();
        if (hotkeyGesture.ModifierKeys != ModifierKeys.None)
        {
            // Indexer lookup, so a flag set not built in the constructor throws
            // KeyNotFoundException.
            modifierKeyCombationsToSerializedStrings[hotkeyGesture.ModifierKeys]
                .AddTo(result);
        }
        if (hotkeyGesture.Key != Key.None)
        {
            if (keysToSerializedStrings.ContainsKey(hotkeyGesture.Key))
            {
                keysToSerializedStrings[hotkeyGesture.Key]
                    .AddTo(result);
            }
            else
            {
                modifierKeysToSerializedStrings[hotkeyGesture.Key]
                    .AddTo(result);   
            }
        }
            
        // A mouse button takes precedence, so a wheel action is written only when no button is
        // set.
        if (hotkeyGesture.MouseButton != null)
        {
            // mouseButtonsToSerializedStrings and mouseWheelsToSerializedStrings are filled
            // in the constructor from the enum names.
            mouseButtonsToSerializedStrings[hotkeyGesture.MouseButton.Value]
                .AddTo(result);
        }
        else if(hotkeyGesture.MouseWheel != MouseWheelAction.None)
        {
            mouseWheelsToSerializedStrings[hotkeyGesture.MouseWheel]
                .AddTo(result);   
        }
        
        // A gesture with nothing set is written as None instead of an empty string.
        if (!result.Any())
        {
            return NoneConvertableValue;
        }
            
        return string.Join('+', result); 
    }

    public HotkeyGesture ConvertFromString(string value)
    {
        // Null is parsed as empty text, which yields EmptyHotkey; a null result from ConvertFrom
        // also falls back to it.
        return (HotkeyGesture)ConvertFrom(value ?? string.Empty) ?? EmptyHotkey;
    } 

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return sourceType == typeof(string);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        // This returns false without a context holding a HotkeyGesture instance, even though
        // ConvertTo itself does not use the context.
        if (destinationType != typeof(string) || context == null || context.Instance == null)
        {
            return false;
        }

        // Requires modifier flags that WPF's ModifierKeysConverter accepts and a key inside the
        // range checked by IsDefinedKey.
        if (context.Instance is HotkeyGesture hotkeyGesture && ModifierKeysConverter.IsDefinedModifierKeys(hotkeyGesture.ModifierKeys))
        {
            return IsDefinedKey(hotkeyGesture.Key);
        }

        return false;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        var valueAsString = value as string;

        if (valueAsString == null)
            throw GetConvertFromException(value);

        // Uppercasing uses the invariant culture, as do the lookup maps, which compare
        // case-insensitively.
        valueAsString = ((string)value).Trim().ToUpperInvariant();

        if (string.IsNullOrWhiteSpace(valueAsString))
        {
            return EmptyHotkey;
        }
            
        // The loop finds the last plus sign that has at least one character after it, so a
        // trailing plus is read as the key. For CTRL++ the plus at index 4 is followed by text and
        // is kept; the plus at index 5 ends the string, so the loop stops, giving modifiers CTRL
        // and key +.
        int lastPlusSignPosition = 0;
        int currentPlusSignPosition = 0;

        while (currentPlusSignPosition < valueAsString.Length)
        {
            if ((currentPlusSignPosition = valueAsString.IndexOf('+', currentPlusSignPosition)) < 0)
                break;

            if (valueAsString.Length - (currentPlusSignPosition + 1) <= 0)
                break;

            lastPlusSignPosition = currentPlusSignPosition; // there is a plus, so there should be a key after the pos
            currentPlusSignPosition++;
        }

        string modifierPart;
        string keyPart;
            
        // Position 0 also counts as no separator, so +A is looked up whole as a key and, matching
        // nothing, ends in the ArgumentException below.
        if (lastPlusSignPosition <= 0)
        {
            modifierPart = string.Empty;
            keyPart = valueAsString;
        }
        else
        {
            modifierPart = valueAsString.Substring(0, lastPlusSignPosition);
            keyPart = valueAsString.Substring(lastPlusSignPosition + 1);
        }

        // Modifier text missing from the map makes the indexer throw KeyNotFoundException rather
        // than the ArgumentException below.
        var modifiers = string.IsNullOrEmpty(modifierPart) 
            ? ModifierKeys.None 
            : serializedStringsToModifierKeyCombinations[modifierPart];
            
        // Mouse buttons are tried before keys, so LEFT or RIGHT resolves to a mouse button rather
        // than an arrow key. Likewise NONE matches MouseWheelAction.None before Key.None.
        if (serializedStringsToMouseButtons.TryGetValue(keyPart, out var mouseButton))
        {
            return new HotkeyGesture(mouseButton, modifiers);
        }
                
        if (serializedStringsToMouseWheels.TryGetValue(keyPart, out var mouseWheel))
        {
            return new HotkeyGesture(mouseWheel, modifiers);
        }
        
        if (serializedStringsToKeys.TryGetValue(keyPart, out var key))
        {
            return new HotkeyGesture(key, modifiers);
        }
            
        if (serializedStringsToModifierKeys.TryGetValue(keyPart, out var hotkeyAsModifierKey))
        {
            return new HotkeyGesture(hotkeyAsModifierKey, modifiers);
        }
            
        // Reached when the key part matches none of the tables; the message shows the trimmed,
        // upper-cased input.
        throw new ArgumentException($"Could not convert hotkey {keyPart}(keys: {modifiers}) to HotkeyGesture, value: {valueAsString}");
    }

    /// <summary>
    /// A null value becomes an empty string; a gesture is rendered by its own ToString, not by
    /// ConvertToString here.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (destinationType == null)
            throw new ArgumentNullException(nameof(destinationType));

        if (destinationType != typeof(string))
            throw GetConvertToException(value, destinationType);

        if (value == null)
            return string.Empty;
        if (value is not HotkeyGesture hotkeyGesture)
            throw GetConvertToException(value, destinationType);

        return hotkeyGesture.ToString();
    }

    private static bool IsDefinedKey(Key key)
    {
        // Inclusive range check; Key members declared after OemClear, such as ImeProcessed, fall
        // outside it.
        return key is >= Key.None and <= Key.OemClear;
    }

    /// <summary>
    /// These IHotkeyConverter overloads only forward to the string conversions above.
    /// </summary>
    public HotkeyGesture Convert(string o) => ConvertFromString(o);

    public string Convert(HotkeyGesture hotkeyGesture) => ConvertToString(hotkeyGesture);
}
