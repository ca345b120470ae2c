/*
 * Groups three tuples by year and checks that each ObservableGroupCollection keeps the grouping
 * key, exposes the first tuple as Don and holds all of that group's items.
 */
using Xunit;

public class ObservableGroupCollectionTests
{
    [Fact]
    public void GroupKeepsItsKeyAndFirstItem()
    {
        var group = new[] { ("2023", "Algo"), ("2023", "Java"), ("2024", "Web") }
            .GroupBy(t => t.Item1).Select(g => new ObservableGroupCollection<string, (string, string)>(g)).ToList();

        Assert.Equal(new[] { "2023", "2024" }, group.Select(g => g.Key));
        Assert.Equal(("2023", "Algo"), group[0].Don);
        Assert.Equal(2, group[0].Count);
    }
}
