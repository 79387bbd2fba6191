/*
 * Checks small helpers on their own: gzip text round trips with its size reported, the splitter
 * cuts on whole delimiters and rejects empty input, and loading progress is a ratio of steps.
 */
using dormelia.Classes;
using dormelia.Domain.Models;
using dormelia.Services;

namespace dormelia.Tests;

public class RulesTests
{
    [Fact]
    public async Task Gzip_round_trip_and_failure()
    {
        var gzip = new AppGzipService();
        var text = "<h1>Æblesyre 5 mg</h1>";

        var result = await gzip.ToGzipAsync(text);
        Assert.Equal(text, await gzip.FromGzipAsync(result.Result!.Value!));
        // Size is expected to equal the length of the compressed byte array, not of the original
        // text.
        Assert.Equal(result.Result.Value!.Length, result.Result.Size);

        // Null input does not throw; a result is still returned, but its Value is null.
        Assert.Null((await gzip.ToGzipAsync(null!)).Result!.Value);
    }

    [Fact]
    public async Task StringSplitter_splits_on_the_whole_delimiter()
    {
        // Leading and repeated delimiters give empty items, a trailing one does not.
        string[] expected = ["", "a", "", "b"];
        Assert.Equal(expected, StringSplitter.Split("<>a<><>b<>", "<>"));
        Assert.Equal(expected, await StringSplitter.SplitAsync("<>a<><>b<>", "<>"));
        Assert.Equal(["a<b"], StringSplitter.Split("a<b", "<>"));
    }

    [Fact]
    public async Task StringSplitter_rejects_empty_input_at_once_or_when_awaited()
    {
        Assert.Throws<ArgumentException>(() => StringSplitter.Split("", ","));
        Assert.Throws<ArgumentException>(() => StringSplitter.Split("a", ""));

        // The call itself must not throw; the ArgumentException has to come from the returned
        // task.
        var pending = StringSplitter.SplitAsync("a", null!);
        await Assert.ThrowsAsync<ArgumentException>(() => pending);
    }

    [Fact]
    public void Percentage_truncates_and_survives_no_total()
    {
        Assert.Equal(0, new LoadingConfiguration { CurrentStep = 2 }.GetPercentage());
        // 2 of 3 steps is 66.67 percent, truncated to 66.
        Assert.Equal(66, new LoadingConfiguration { CurrentStep = 2, TotalSteps = 3 }.GetPercentage());
    }
}
