/*
 * Reads a multipart request body one section at a time and yields each file part as an in-memory
 * stream, together with its file name and form field name. Sections whose content disposition is
 * not form-data, or that have no file name, are skipped. Each file is buffered fully before it is
 * yielded. The next section is read only when the caller asks for the next item. A missing
 * Content-Type throws, and a file over maxLength bytes throws InvalidDataException.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;
using System.IO;
using System.Collections.Generic;
using System;

namespace LorraLia.Web.Shared.Services;

public static class FileStreamingHelper
{
    public static async IAsyncEnumerable<(string Filename, string FieldName, Stream Stream)> StreamFile(
        this HttpRequest request,
        int maxLength)
    {
        // 1. read boundary from header:
        if (request.ContentType == null) throw new Exception($"Content-Type header value is missing");
        var contentTypeHeader = MediaTypeHeaderValue.Parse(request.ContentType);
        // Quotes around the boundary parameter are stripped, because MultipartReader takes the
        // bare boundary string.
        var boundary = HeaderUtilities.RemoveQuotes(contentTypeHeader.Boundary)
            .Value;
        // 2. read multipart sections
        var multipartReader = new MultipartReader(boundary, request.Body);
        var section = await multipartReader.ReadNextSectionAsync().ConfigureAwait(false);
        while (section != null)
        {
            // 3. foreach multipart section
            var hasContentDispositionHeader =
                ContentDispositionHeaderValue.TryParse(
                    section.ContentDisposition,
                    out var contentDisposition);
            if (hasContentDispositionHeader && contentDisposition.DispositionType.Equals("form-data") &&
                !string.IsNullOrEmpty(contentDisposition.FileName.Value))
            {
                var filename = HeaderUtilities.RemoveQuotes(contentDisposition.FileName)
                    .Value;
                var stream = new MemoryStream();
                // The buffer is maxLength bytes, so a single read can fill the whole limit; with
                // maxLength 0 the first read returns 0 and the file comes out empty.
                var buffer = new byte[maxLength];
                int read;
                while ((read = await section.Body.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                {
                    // The check runs before writing: with maxLength 100 and 80 bytes already
                    // stored, a 30-byte read throws (110 > 100), while reaching exactly 100 is
                    // allowed.
                    if (stream.Length + read > maxLength) throw new InvalidDataException($"File exceeds the maximum length of {maxLength} bytes");
                    await stream.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                }
                // Rewinds so the consumer reads the file from its start rather than from the end.
                stream.Seek(0, SeekOrigin.Begin);
                var name = contentDisposition.Name.Value.Replace("\"", string.Empty);
                // If the field name is empty after quotes are removed, it is replaced by Anon_
                // followed by a 32-hex-digit GUID, so each unnamed part gets a distinct name.
                yield return (filename, name.Length > 0 ? name : "Anon_" + Guid.NewGuid().ToString("N"), stream);
            }

            section = await multipartReader.ReadNextSectionAsync().ConfigureAwait(false);
        }
    }
}
