/*
 * Holds compressed bytes, which may be null, with a size stored alongside the array.
 */
using System.Diagnostics.CodeAnalysis;

namespace dormelia.Domain.Models;

public record class CompressionValue
        (byte[]? Value, int Size);
