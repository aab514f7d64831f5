/*
 * Checks that a backlog capped at two keeps only the two newest text pairs, with the newest at
 * index zero.
 */
using CapCap.Models;

namespace CapCap.Tests;

/// <summary>
/// The caption backlog that the mouse wheel goes through.
/// </summary>
public class BacklogQueueTests
{
    [Fact]
    public void IndexZeroIsTheNewestAndTheOldestGoesPastTheLimit()
    {
        var backlog = new BacklogQueue(2);
        backlog.Enqueue("one", "1");
        backlog.Enqueue("two", "2");
        // The third pair pushes out the first: Count stays at 2, index 0 holds ("three", "3") and
        // index 1 holds ("two", "2").
        backlog.Enqueue("three", "3");

        Assert.Equal(2, backlog.Count);
        Assert.Equal(("three", "3"), (backlog.OriginalBacklogAt(0), backlog.TranslatedBacklogAt(0)));
        Assert.Equal(("two", "2"), (backlog.OriginalBacklogAt(1), backlog.TranslatedBacklogAt(1)));
    }
}
