/*
 * Declares gzip conversion of strings into CompressionResult values and of gzip bytes back into
 * strings.
 */
using System.IO.Compression;
using dormelia.Domain.Models;

namespace dormelia.Domain.Interfaces;

public interface IAppGzipService
{
    Task<string> FromGzipAsync(byte[] value);
    Task<CompressionResult> ToGzipAsync(string value);
    Task<CompressionResult> ToGzipAsync1(string value);
}
