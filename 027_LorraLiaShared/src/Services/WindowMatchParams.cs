/*
 * Parses a window match expression into structured search parameters: a title, strict and regex
 * flags, a window index, a native handle and a key-value property map. FromExpression first
 * collects properties from the raw text. It then strips the optional prefixes, the index token and
 * any handle tokens, and trims what remains into Title. Handle, Index and the flags are set only
 * by that parsing path, and equality ignores Properties.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Services;

public readonly partial struct WindowMatchParams : IEquatable<WindowMatchParams>
{
    public static readonly WindowMatchParams Empty = new();

    public string Title { get; init; } = "";

    [JsonIgnore]
    public bool IsEmpty => string.IsNullOrWhiteSpace(Title) && Handle == 0 && (Properties == null || Properties.Count == 0);

    [JsonIgnore]
    public nint Handle { get; private init; }

    [JsonIgnore]
    public int Index { get; private init; }

    [JsonIgnore]
    public bool IsRegex { get; private init; }
    
    [JsonIgnore]
    public bool IsStrict { get; private init; }

    [JsonIgnore]
    public IReadOnlyDictionary<string,string> Properties { get; init; } = new Dictionary<string, string>();
    
    public WindowMatchParams(string title)
    {
        Title = title;
    }
    
    public static IReadOnlyDictionary<string, string> GetProperties(WindowMatchExpression matchExpression)
    {
        var result = new Dictionary<string, string>();
        // Group 1 is the key and group 2 the value; a repeated key keeps its last value.
        var properties = PropertyPattern.Matches(matchExpression.Expression);
        foreach (Match property in properties)
        {
            var key = property.Groups[1].Value;
            var value = property.Groups[2].Value;
            result[key] = value;
        }

        return result;
    }

    public static WindowMatchParams FromExpression(WindowMatchExpression matchExpression)
    {
        var matchExpressionValue = matchExpression.Expression;
        var properties = GetProperties(matchExpression);

        // The strict prefix is tested before the regex prefix, so "_strict:_regex:abc" sets both
        // flags with title "abc", while "_regex:_strict:abc" sets only IsRegex and keeps
        // "_strict:abc".
        var isStrict = matchExpressionValue.StartsWith("_strict:", StringComparison.OrdinalIgnoreCase);
        if (isStrict)
        {
            matchExpressionValue = matchExpressionValue.Substring("_strict:".Length).Trim();
        }
        
        var isRegex = matchExpressionValue.StartsWith("_regex:", StringComparison.OrdinalIgnoreCase);
        if (isRegex)
        {
            matchExpressionValue = matchExpressionValue.Substring("_regex:".Length).Trim();
        }

        var windowIndex = 0;
        // Only the first match supplies the index, but Replace removes every match from the title;
        // a non-numeric group would make Convert.ToInt32 throw.
        var indexMatch = IndexExtractor.Match(matchExpressionValue);
        if (indexMatch.Success)
        {
            windowIndex = Convert.ToInt32(indexMatch.Groups[1].Value);
            matchExpressionValue = IndexExtractor.Replace(matchExpressionValue, "");
        }
        
        var removeList = new List<string>();
        var handle = 0L;
        foreach (var property in properties)
        {
            var key = property.Key;
            var value = property.Value;
            // Only keys equal to handle, ignoring case, are processed; other properties remain in
            // the title text.
            if (!key.Equals("handle", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // The token is queued for removal before parsing, so an unparseable handle is still
            // stripped from the title and Handle stays 0.
            removeList.Add($"%{key}:{value}%");
            var parseSuccessful = IntPtr.TryParse(value, out var intPtr);
            if (parseSuccessful)
            {
                handle = intPtr.ToInt64();
                break;
            }
            parseSuccessful = long.TryParse(value, out handle);
            if (parseSuccessful)
            {
                break;
            }

            // The last fallback reads hex without a 0x prefix, so "1A2B" becomes 6699; each failed
            // TryParse resets handle to 0.
            parseSuccessful = long.TryParse(value, System.Globalization.NumberStyles.HexNumber, null,out handle);
            if (parseSuccessful)
            {
                break;
            }
        }

        foreach (var remove in removeList)
        {
            matchExpressionValue = matchExpressionValue.Replace(remove, "", StringComparison.Ordinal);
        }
        
        return new WindowMatchParams
        {
            Title = matchExpressionValue.Trim(),
            IsRegex = isRegex,
            IsStrict = isStrict,
            Index = windowIndex,
            Handle = (nint) handle,
            Properties = properties,
        };
    }

    public static WindowMatchParams FromExpression(string expression) => FromExpression(new WindowMatchExpression(expression));

    /// <summary>
    /// Properties is left out of both equality and the hash, so parameters that differ only in
    /// their properties compare equal.
    /// </summary>
    public bool Equals(WindowMatchParams other)
    {
        return Title == other.Title && Handle.Equals(other.Handle) && Index == other.Index && 
               IsRegex == other.IsRegex && IsStrict == other.IsStrict;
    }

    public override bool Equals(object obj)
    {
        return obj is WindowMatchParams other && Equals(other);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Title, Handle, Index, IsRegex, IsStrict);
    }

    public static bool operator ==(WindowMatchParams left, WindowMatchParams right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(WindowMatchParams left, WindowMatchParams right)
    {
        return !(left == right);
    }
    
    public override string ToString() => $"WindowMatchParams(Title: {Title}, Handle: {Handle}, Index: {Index}, IsRegex: {IsRegex}, IsStrict: {IsStrict})";
}
