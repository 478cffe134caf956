/*
 * Turns a window-match expression into a value holding a title, a handle, an index and regex or
 * strict flags. FromExpression trims the text, reads marker and prefix strings, strips an index
 * suffix with IndexExtractor and, for handle expressions, converts the rest to an IntPtr and drops
 * the title. FromWindowHandle builds a title from a handle's hexadecimal form, a separator and its
 * title. Only Title is written to JSON, and the other properties can be set only by code in this
 * assembly.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Interop;
using JetBrains.Annotations;
using Newtonsoft.Json;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Services
{
    public struct WindowMatchParams
    {
        /// <summary>
        /// Same as default: Title is null, so IsEmpty is true.
        /// </summary>
        public static readonly WindowMatchParams Empty = new();
        /// <summary>
        /// Its named groups, an index and the remaining title, are read in FromExpression.
        /// </summary>
        private static readonly Regex IndexExtractor = new Regex(StringDecryptor.kuxiidrrjp(38866), RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public WindowMatchParams(string title)
        {
            Title = title;
            Handle = IntPtr.Zero;
            IsStrict = false;
            IsRegex = false;
            Index = 0;
        }

        /// <summary>
        /// A handle-only expression sets Title to null, so IsEmpty is true even when Handle is
        /// nonzero.
        /// </summary>
        [JsonIgnore]
        public bool IsEmpty => string.IsNullOrEmpty(Title);

        public string Title { get; init; }

        [JsonIgnore]
        public IntPtr Handle { get; internal init; }

        [JsonIgnore]
        public int Index { get; internal init; }

        [JsonIgnore]
        public bool IsRegex { get; internal init; }

        [JsonIgnore]
        public bool IsStrict { get; internal init; }

        public static WindowMatchParams FromWindowHandle(IWindowHandle windowHandle)
        {
            // A null handle gives the default value, equal to Empty.
            return windowHandle == null
                ? new WindowMatchParams()
                : new WindowMatchParams
                {
                    Title = $"{windowHandle.Handle.ToHexadecimal()}{StringDecryptor.kuxiidrrjp(38898)}{windowHandle.Title}"
                };
        }

        public static WindowMatchParams FromExpression(string matchExpression)
        {
            if (matchExpression == null)
            {
                return Empty;
            }

            matchExpression = TrimWhitespaces(matchExpression);

            if (string.IsNullOrEmpty(matchExpression))
            {
                return new WindowMatchParams();
            }

            // Strict when wrapped in either of two markers, regex when wrapped in a third; handle
            // detection is a case-insensitive prefix test.
            var isStrict = matchExpression.IsSurroundedWith(StringDecryptor.kuxiidrrjp(38889)) || matchExpression.IsSurroundedWith(StringDecryptor.kuxiidrrjp(38891));
            var isRegex = matchExpression.IsSurroundedWith(StringDecryptor.kuxiidrrjp(38885));
            var isHandle = matchExpression.StartsWith(StringDecryptor.kuxiidrrjp(38887), StringComparison.CurrentCultureIgnoreCase) || matchExpression.StartsWith(StringDecryptor.kuxiidrrjp(38880), StringComparison.CurrentCultureIgnoreCase);
            if (!isStrict && !isRegex)
            {
                // Quotes and slashes are trimmed only for plain expressions; strict and regex
                // expressions keep their markers in Title.
                matchExpression = matchExpression.Trim('\'', '"', '/');
            }
            
            var index = 0;
            var indexMatch = IndexExtractor.Match(matchExpression);
            if (indexMatch.Success)
            {
                // The title is cut down only for a positive index: an index of 2 gives Index 2 and
                // Title the trimmed title group, or null if that group did not match.
                if (int.TryParse(indexMatch.Groups[StringDecryptor.kuxiidrrjp(38877)].Value, out index) && index > 0)
                {
                    matchExpression = indexMatch.Groups[StringDecryptor.kuxiidrrjp(38873)].Success ? TrimWhitespaces(indexMatch.Groups[StringDecryptor.kuxiidrrjp(38873)].Value) : null;
                }
            }

            int? asIntHandle = null;
            if (isHandle)
            {
                // The handle text goes through ToIntOrDefault and Title becomes null.
                asIntHandle = matchExpression?.ToIntOrDefault();
                matchExpression = null;
            }

            return new WindowMatchParams
            {
                Handle = asIntHandle == null ? IntPtr.Zero : new IntPtr(asIntHandle.Value),
                IsRegex = isRegex,
                IsStrict = isStrict,
                Title = matchExpression,
                Index = index
            };
        }

        private static string TrimWhitespaces([NotNull] string s)
        {
            return s.Trim(' ', '\t');
        }

        public override string ToString()
        {
            return new { Title, IsRegex, Handle, Index, IsStrict }.ToString();
        }
    }
}
