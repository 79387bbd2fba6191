using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace dormelia.Classes;

/// <summary>
/// Splits on a whole delimiter string with ordinal comparison, not on single characters.
/// </summary>
public static class StringSplitter
{
    /// <summary>
    /// Splits the specified input string into an array of substrings based on the provided delimiter.
    /// </summary>
    /// <param name="input">The string to split. Cannot be <see langword="null"/> or empty.</param>
    /// <param name="splitter">The delimiter string used to split the input. Cannot be <see langword="null"/> or empty.</param>
    public static Task<string[]> SplitAsync(string input, string splitter)
    {
        return Task.Run(() =>
        {
            // Thrown inside Task.Run, so it surfaces when the task is awaited, not at the call.
            if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(splitter))
                throw new ArgumentException("Input and splitter must not be null or empty.");

            ReadOnlySpan<char> inputSpan = input.AsSpan();
            ReadOnlySpan<char> splitterSpan = splitter.AsSpan();
            List<string> results = new();

            int pos;
            // Leading or repeated delimiters yield empty items: ",a,,b" gives "", "a", "", "b".
            while ((pos = inputSpan.IndexOf(splitterSpan)) >= 0)
            {
                results.Add(inputSpan.Slice(0, pos).ToString());
                inputSpan = inputSpan.Slice(pos + splitterSpan.Length);
            }

            // A trailing delimiter adds no empty last item: "a,b," gives "a", "b".
            if (!inputSpan.IsEmpty)
                results.Add(inputSpan.ToString());

            return results.ToArray();
        });
    }

    /// <summary>
    /// Same result as SplitAsync, computed on the calling thread, and it throws immediately.
    /// </summary>
    public static string[] Split(string input, string splitter)
    {
        if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(splitter))
            throw new ArgumentException("Input and splitter must not be null or empty.");

        ReadOnlySpan<char> inputSpan = input.AsSpan();
        ReadOnlySpan<char> splitterSpan = splitter.AsSpan();
        List<string> results = new();

        int pos;
        while ((pos = inputSpan.IndexOf(splitterSpan)) >= 0)
        {
            results.Add(inputSpan.Slice(0, pos).ToString());
            inputSpan = inputSpan.Slice(pos + splitterSpan.Length);
        }

        if (!inputSpan.IsEmpty)
            results.Add(inputSpan.ToString());

        return results.ToArray();
    }
}
