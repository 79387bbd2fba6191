/*
 * Turns a string into gzip-compressed UTF-8 bytes wrapped in a CompressionResult, and turns such
 * bytes back into the string. When compressing fails, the exception is caught and the result holds
 * no bytes and length 0, so callers check the value instead of catching. When decompressing fails,
 * for example on bytes that are not gzip, the exception reaches the caller.
 */
using System.IO.Compression;
using System.Text;
using dormelia.Domain.Interfaces;
using dormelia.Domain.Models;

namespace dormelia.Services;

/// <summary>
/// Gzips UTF-8 text for storage and gives it back.
/// </summary>
public class AppGzipService : IAppGzipService
{
    private const CompressionLevel Level = CompressionLevel.Optimal;
    private const string Kind = "gzip";

    public async Task<string> FromGzipAsync(byte[] value)
    {
        using var input = new MemoryStream(value);
        await using var gzip = new GZipStream(input, CompressionMode.Decompress);
        using var reader = new StreamReader(gzip, Encoding.UTF8);
        return await reader.ReadToEndAsync();
    }

    public async Task<CompressionResult> ToGzipAsync(string value)
    {
        try
        {
            using var output = new MemoryStream();
            // The gzip stream is closed at the end of this block, before output is read, because
            // closing writes the last compressed data and the gzip trailer.
            await using (var gzip = new GZipStream(output, Level))
            {
                await gzip.WriteAsync(Encoding.UTF8.GetBytes(value));
            }

            var bytes = output.ToArray();
            return new CompressionResult(new CompressionValue(bytes, bytes.Length), Level, Kind);
        }
        catch (Exception)
        {
            return new CompressionResult(new CompressionValue(null, 0), Level, Kind);
        }
    }

    public Task<CompressionResult> ToGzipAsync1(string value) => ToGzipAsync(value);
}
