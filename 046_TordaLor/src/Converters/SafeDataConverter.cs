using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace TordaLor.Converters;

/// <summary>
/// Stores a SecureString protected for the current Windows user (DPAPI), as base64, so the JSON never
/// holds the plain text; reading unprotects it again.
/// </summary>
public sealed class SafeDataConverter : JsonConverter<SecureString>
{
    public override void WriteJson(JsonWriter writer, SecureString value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }

        var plain = Encoding.UTF8.GetBytes(ToPlainText(value));
        try
        {
            writer.WriteValue(Convert.ToBase64String(ProtectedData.Protect(plain, null, DataProtectionScope.CurrentUser)));
        }
        finally
        {
            Array.Clear(plain);
        }
    }

    public override SecureString ReadJson(JsonReader reader, Type objectType, SecureString existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null || reader.Value is not string text || string.IsNullOrEmpty(text))
        {
            return null;
        }

        var plain = ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser);
        try
        {
            var result = new SecureString();
            foreach (var c in Encoding.UTF8.GetString(plain))
            {
                result.AppendChar(c);
            }

            result.MakeReadOnly();
            return result;
        }
        finally
        {
            Array.Clear(plain);
        }
    }

    private static string ToPlainText(SecureString value)
    {
        var pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
        try
        {
            return Marshal.PtrToStringUni(pointer) ?? string.Empty;
        }
        finally
        {
            Marshal.ZeroFreeGlobalAllocUnicode(pointer);
        }
    }
}
