/*
 * Converts hotkey gestures to and from text made of a '+'-joined modifier list followed by one
 * key, mouse button or wheel action. The constructor fills paired lookup tables: one maps a value
 * to its output name, the other maps a name back to its value and ignores case. Both directions
 * then only read those tables. Text is parsed by ConvertFrom, reached through ConvertFromString or
 * the string Convert overload, and gestures are written by ConvertToString, while the
 * TypeConverter ConvertTo override uses the gesture's own ToString instead.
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
    /// Shared instance, so the tables built by the constructor are filled once and reused rather
    /// than rebuilt for each conversion.
    /// </summary>
    public static readonly HotkeyGestureConverter Instance = new();

    private static readonly HotkeyGesture DefaultHotkeyGesture = new();

    /// <summary>
    /// Cached text returned by ConvertToString when a gesture yields no parts to join.
    /// </summary>
    private static readonly string DefaultHotkeyString = DefaultHotkeyGesture.ToString();

    /// <summary>
    /// After the constructor, keyById holds, for each key, whichever spelling from idByKey was
    /// enumerated last, which may be an alias or a digit rather than the enum name.
    /// </summary>
    private readonly IDictionary<Key, string> keyById = new Dictionary<Key, string>();
    private readonly IDictionary<string, Key> idByKey = new Dictionary<string, Key>(StringComparer.InvariantCultureIgnoreCase);

    private readonly IDictionary<MouseButton, string> buttonById = new Dictionary<MouseButton, string>();
    private readonly IDictionary<string, MouseButton> idByButton = new Dictionary<string, MouseButton>(StringComparer.InvariantCultureIgnoreCase);

    private readonly IDictionary<MouseWheelAction, string> wheelById = new Dictionary<MouseWheelAction, string>();
    private readonly IDictionary<string, MouseWheelAction> idByWheel = new Dictionary<string, MouseWheelAction>(StringComparer.InvariantCultureIgnoreCase);

    private readonly IDictionary<Key, string> modifierKeyById = new Dictionary<Key, string>();
    private readonly IDictionary<string, Key> modifierIdByHotkey = new Dictionary<string, Key>(StringComparer.InvariantCultureIgnoreCase);

    /// <summary>
    /// For each flag combination, modifierColById keeps the first spelling produced and is used for
    /// output, while modifierColByHotkey accepts every spelling when parsing.
    /// </summary>
    private readonly IDictionary<ModifierKeys, string> modifierColById = new Dictionary<ModifierKeys, string>();
    private readonly IDictionary<string, ModifierKeys> modifierColByHotkey = new Dictionary<string, ModifierKeys>(StringComparer.InvariantCultureIgnoreCase);

    public HotkeyGestureConverter()
    {
        Enum.GetValues(typeof(Key)).OfType<Key>().ForEach(
            key =>
            {
                keyById[key] = key.ToString();
                idByKey[key.ToString()] = key;
            });

        var modifiers = Enum.GetValues(typeof(ModifierKeys)).OfType<ModifierKeys>();
        // Named entries include the extra CTRL and WIN spellings, so each variation is a sequence
        // of name entries whose flags are combined below.
        var modifierVariations = modifiers
            .Select(x => new { ModifierKey = x, Name = x.ToString() })
            .Concat(new[] {new { ModifierKey = ModifierKeys.Control, Name = "CTRL" }})
            .Concat(new[] {new { ModifierKey = ModifierKeys.Windows, Name = "WIN" }})
            .ToArray()
            .ToVariations()
            .ForEach(modifierVariation =>
            {
                // Sequences that repeat a flag, such as Control together with the CTRL alias, are
                // dropped, so no name lists one modifier twice.
                if (!modifierVariation.Select(x => x.ModifierKey).IsUnique())
                {
                    return;
                }

                // Example: the Control and Shift entries OR to Control|Shift, and their names join
                // as "CONTROL+SHIFT". None adds no bit and is left out of the name.
                var modifierKeys = modifierVariation.Aggregate(ModifierKeys.None, (x1, x2) => x1 | x2.ModifierKey);
                var modifierName = modifierVariation.Where(x => x.ModifierKey != ModifierKeys.None).Select(x => x.Name.ToUpper()).JoinStrings('+');
                // The first spelling seen wins for output; later variations with the same flags
                // only add parse entries.
                if (!modifierColById.ContainsKey(modifierKeys))
                {
                    modifierColById[modifierKeys] = modifierName;
                }
                modifierColByHotkey[modifierName] = modifierKeys;
                // Text is upper-cased invariantly when parsed, so the invariant spelling is read as
                // well (SHIFT, where a Turkish culture gives a dotted capital I).
                modifierColByHotkey[modifierVariation.Where(x => x.ModifierKey != ModifierKeys.None).Select(x => x.Name.ToUpperInvariant()).JoinStrings('+')] = modifierKeys;
            });
        
        // Add is used rather than the indexer, so a repeated name would throw here.
        Enum.GetValues(typeof(MouseButton)).OfType<MouseButton>().ForEach(button =>
        {
            buttonById.Add(button, button.ToString());
            idByButton.Add(button.ToString(), button);
        });
            
        Enum.GetValues(typeof(MouseWheelAction)).OfType<MouseWheelAction>().ForEach(button =>
        {
            wheelById.Add(button, button.ToString());
            idByWheel.Add(button.ToString(), button);
        });

        // These names start as parse-only spellings, but the copy-back at the end of the
        // constructor can make one the output name for its key.
        idByKey["MULTIPLY_ALIAS_1"] = Key.Multiply;
        idByKey["OEMPLUS_ALIAS_1"] = Key.OemPlus;
        idByKey["OEMPLUS_ALIAS_2"] = Key.OemPlus;
        idByKey["OEMMINUS_ALIAS"] = Key.OemMinus;
        idByKey["OEMTILDE_ALIAS"] = Key.OemTilde;
        idByKey["MULTIPLY_ALIAS_2"] = Key.Multiply;
        idByKey["ADD_ALIAS"] = Key.Add;
        idByKey["SUBTRACT_ALIAS"] = Key.Subtract;
        idByKey["ENTER_ALIAS"] = Key.Enter;
        idByKey["DIVIDE_ALIAS_1"] = Key.Divide;
        idByKey["DIVIDE_ALIAS_2"] = Key.Divide;
            
        // Example: "5" gives 5 + (int)Key.D0, which is Key.D5, so plain digits parse as the
        // top-row digit keys.
        Enumerable.Range(0, 10).ForEach(x =>
        {
            idByKey[x.ToString()] = (Key) (x + (int) Key.D0);
        });

        // Reverses idByKey into keyById so that every parse spelling also round-trips on output.
        idByKey.ForEach(x =>
        {
            keyById[x.Value] = x.Key;
        });
    }

    /// <summary>
    /// Output order is modifiers, then the key, then a mouse button or else a wheel action, joined
    /// with '+'. A null gesture gives the default gesture's text.
    /// </summary>
    public string ConvertToString(HotkeyGesture value)
    {
        if (value == null)
        {
            return DefaultHotkeyGesture.ToString();
        }
            
        var valueToAssemble = new List<string>();

        if (value.ModifierKeys != ModifierKeys.None)
        {
            modifierColById[value.ModifierKeys].AddTo(valueToAssemble);
        }

        if (value.Key != Key.None)
        {
            if (keyById.ContainsKey(value.Key))
            {
                keyById[value.Key].AddTo(valueToAssemble);
            }
            else
            {
                modifierKeyById[value.Key].AddTo(valueToAssemble);
            }
        }
            
        // When both a button and a wheel action are set, only the button is written.
        if (value.MouseButton != null)
        {
            buttonById[value.MouseButton.Value].AddTo(valueToAssemble);
        } else if (value.MouseWheel != MouseWheelAction.None)
        {
            wheelById[value.MouseWheel].AddTo(valueToAssemble);
        }

        if (valueToAssemble.Count == 0)
        {
            return DefaultHotkeyString;
        }
            
        var candidateGestureString = string.Join('+', valueToAssemble);
            
        return candidateGestureString;
    }

    /// <summary>
    /// Null is treated as empty text, which parses to the default gesture.
    /// </summary>
    public HotkeyGesture ConvertFromString(string value)
    {
        var convertedFrom = (HotkeyGesture)ConvertFrom(value ?? string.Empty);
        return convertedFrom ?? DefaultHotkeyGesture;
    }
        
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return sourceType == typeof(string);
    }

    /// <summary>
    /// Allowed only for string output, and only when the context instance is a HotkeyGesture whose
    /// modifiers are defined by WPF and whose key passes IsDefinedKey.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        if (destinationType != typeof(string))
        {
            return false;
        }
                     
        if (context == null || context.Instance == null || !(context.Instance is HotkeyGesture hotkey))
        {
            return false;
        }
            
        if (hotkey.ModifierKeys != ModifierKeys.None)
        {
            if (!ModifierKeysConverter.IsDefinedModifierKeys(hotkey.ModifierKeys))
            {
                return false;
            }
        }
            
        return IsDefinedKey(hotkey.Key);
    }

    private static bool IsDefinedKey(Key key)
    {
        // Keys ordered after OemClear in the Key enum fall outside this range and are rejected.
        return key >= Key.None && key <= Key.OemClear;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (!(value is string valueAsString))
        {
            throw GetConvertFromException(value);
        }

        // Trimmed and upper-cased with the invariant culture. The lookup tables also ignore case.
        string valueToConvert = valueAsString.Trim().ToUpperInvariant();
        // Blank or whitespace-only text parses to the default gesture.
        if (string.IsNullOrWhiteSpace(valueToConvert))
        {
            return DefaultHotkeyGesture;
        }

        // The loop finds the last '+' that is not the final character. Example: for "CTRL++", the
        // '+' at index 4 is kept, and the '+' at index 5 ends the loop, so the key text is "+".
        var separatorIdx = 0;
        for (var c = 0; c < valueToConvert.Length;)
        {
            c = valueToConvert.IndexOf('+', c);
            if (c < 0 || valueToConvert.Length - (c + 1) <= 0)
            {
                break;
            }

            separatorIdx = c;
            c += 1;
        }

        string hotkey;
        string keypress;
        // A separatorIdx of 0 means no usable '+' was found, or one was found only at index 0, so
        // the whole text is the key part.
        if (separatorIdx > 0)
        {
            hotkey = valueToConvert[..separatorIdx];
            keypress = valueToConvert[(separatorIdx + 1)..];
        }
        else
        {
            hotkey = string.Empty;
            keypress = valueToConvert;
        }

        // The modifier text must match one of the stored spellings exactly, apart from case.
        // Otherwise the dictionary indexer throws KeyNotFoundException.
        var modifiers = string.IsNullOrEmpty(hotkey) ? ModifierKeys.None : modifierColByHotkey[hotkey];
        // Tables are checked in order: mouse button, wheel action, key, then modifier key. "LEFT"
        // therefore parses as MouseButton.Left, not Key.Left.
        if (idByButton.TryGetValue(keypress, out var buttonByKeypress))
        {
            return new HotkeyGesture(buttonByKeypress, modifiers);
        }

        if (idByWheel.TryGetValue(keypress, out var wheelByKeypress))
        {
            return new HotkeyGesture(wheelByKeypress, modifiers);
        }

        if (idByKey.TryGetValue(keypress, out var keyByKeypress))
        {
            return new HotkeyGesture(keyByKeypress, modifiers);
        }
        
        if (modifierIdByHotkey.TryGetValue(keypress, out var modifierByKeypress))
        {
            return new HotkeyGesture(modifierByKeypress, modifiers);
        }

        // Reached when the key part matches no table.
        throw new ArgumentException($"Keypress <{keypress}> in Hotkey <{modifiers}> is invalid, DataList type: {valueToConvert}");
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (destinationType == null)
        {
            throw new ArgumentNullException("destinationType");
        }

        if (destinationType != typeof(string))
        {
            throw GetConvertToException(value, destinationType);
        }

        // Null converts to an empty string here, whereas ConvertToString returns the default
        // gesture's text.
        if (value == null)
        {
            return string.Empty;
        }
            
        if (!(value is HotkeyGesture gesture))
        {
            throw GetConvertToException(value, destinationType);
        }

        // Uses the gesture's own ToString rather than the spellings in this converter's tables.
        return gesture.ToString();
    }

    /// <summary>
    /// Both Convert overloads delegate to the string conversion methods above.
    /// </summary>
    public HotkeyGesture Convert(string source) => ConvertFromString(source);

    public string Convert(HotkeyGesture source) => ConvertToString(source);
}
