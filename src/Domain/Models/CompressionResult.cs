/*
 * Pairs an optional compressed value with the CompressionLevel used and a kind label.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;

namespace dormelia.Domain.Models;

public record class CompressionResult 
        (CompressionValue? Result, CompressionLevel Level, string Kind);
