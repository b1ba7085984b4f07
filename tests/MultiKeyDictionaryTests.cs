/*
 * Checks that MultiKeyDictionary's indexer adds an empty inner dictionary for an unknown outer
 * key, so merely reading "b" raises Count to 2, while ContainsKey with both keys leaves Count
 * unchanged.
 */
using Xunit;

public class MultiKeyDictionaryTests
{
    [Fact]
    public void ReadingAnUnknownKeyMakesItsInnerDictionary()
    {
        var dictionary = new MultiKeyDictionary<string, int, string>();
        dictionary["a"][1] = "one";

        Assert.Equal("one", dictionary["a"][1]);
        Assert.Empty(dictionary["b"]);
        Assert.Equal(2, dictionary.Count);
    }

    [Fact]
    public void ContainsKeyAnswersWithoutMakingAnInnerDictionary()
    {
        var dictionary = new MultiKeyDictionary<string, int, string>();
        dictionary["a"][1] = "one";

        Assert.True(dictionary.ContainsKey("a", 1));
        Assert.False(dictionary.ContainsKey("a", 2));
        Assert.False(dictionary.ContainsKey("b", 1));
        Assert.Single(dictionary);
    }
}
